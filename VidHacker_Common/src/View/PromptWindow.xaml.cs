using Core.GA4Tracing;
using Project.Structure.SPrism;
using VidHacker_Common.ViewModel;
using System.Windows;
using VidHacker_Common.Utilities;
using Core.UMS;
using Resource.Utilities;

namespace VidHacker_Common.View
{
    /// <summary>
    /// PromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PromptWindow
    {
        internal IGA4Service? gA;


        internal OrderStatusType type;

        /// <summary>
        /// Builds the prompt from three strings; an empty or null title switches to a compact
        /// layout.
        /// </summary>
        public PromptWindow(string title, string tip, string btn)
        {
            InitializeComponent();
            gA = ServiceLocator.GetInstance<IGA4Service>();
            if (string.IsNullOrEmpty(title))
            {
                // Compact layout: the title block is collapsed, the tip font is 16 and the width
                // is 500. The texts are still assigned below.
                Part_Tip.FontSize = 16;
                Part_Title.Visibility = Visibility.Collapsed;
                Width = 500;
            }
               
            this.Part_Title.Text = title;
            this.Part_Tip.Text = tip;
            this.Part_Btn.Content = btn;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Part_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Returns true to a ShowDialog caller; the other button leaves the result unset, so
            // ShowDialog returns false. Setting DialogResult requires the window to have been
            // shown with ShowDialog.
            DialogResult = true;
            this.Close();
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }


    }
}
