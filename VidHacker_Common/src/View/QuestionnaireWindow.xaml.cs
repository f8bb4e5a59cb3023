using System.ComponentModel;
using System.Windows;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Hosts the survey view (QuestionWindowViewModel.Control) and hands Loaded and Closing to the view model.
    /// </summary>
    public partial class QuestionnaireWindow
    {
        public QuestionnaireWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((QuestionWindowViewModel)DataContext).OnLoadedCommand.Execute(e);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ((QuestionWindowViewModel)DataContext).OnClosingCommand.Execute(e);
        }
    }
}
