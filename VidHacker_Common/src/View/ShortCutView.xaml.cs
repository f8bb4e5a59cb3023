using System.Windows.Input;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Hotkey list of the settings window; a click ends a running key capture. The host window calls
    /// PreferencesViewModel.DialogClosed when it closes.
    /// </summary>
    public partial class ShortCutView
    {
        public ShortCutView()
        {
            InitializeComponent();
            DataContext = new PreferencesViewModel(this);
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((PreferencesViewModel)DataContext).EndSetting();
        }
    }
}
