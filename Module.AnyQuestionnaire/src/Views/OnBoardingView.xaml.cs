/*
 * Hosts the onboarding form. It creates its view model directly and wires CloseAction to close
 * whichever window contains this control, doing nothing if there is none.
 */
using Module.AnyQuestionnaire.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Module.AnyQuestionnaire.Views
{
    /// <summary>
    /// OnBoardingView.xaml 的交互逻辑
    /// </summary>
    public partial class OnBoardingView : UserControl
    {
        public OnBoardingView()
        {
            this.InitializeComponent();
            var vm = new OnBoardingViewModel();
            vm.CloseAction = () => Window.GetWindow(this)?.Close();
            this.DataContext = vm;
        }
    }
}
