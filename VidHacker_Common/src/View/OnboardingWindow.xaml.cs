/*
 * Onboarding window that resolves the tracing service once it has loaded and, when its button is
 * clicked, closes and records an onboarding-close event.
 */
using Core.GA4Tracing;
using System.Windows;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// OnboardingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OnboardingWindow
    {
        private IGA4Service _gA4;

        public OnboardingWindow()
        {
            InitializeComponent();
          
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            _gA4.Tracing("Onboarding", "Onboarding_close", "");
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The service is resolved on Loaded rather than in the constructor, so the close
            // handler relies on the window having loaded.
            _gA4 = Project.Structure.SPrism.ServiceLocator.GetInstance<IGA4Service>();
        }
    }
}
