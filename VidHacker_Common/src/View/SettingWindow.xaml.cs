using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Settings: recording options and save folders (SettingWindowViewModel) and the hotkeys (ShortCutView).
    /// </summary>
    public partial class SettingWindow
    {
        public SettingWindow()
        {
            InitializeComponent();
            DataContext = new SettingWindowViewModel();
            Closed += (s, e) => ((PreferencesViewModel)ShortCut.DataContext).DialogClosed();
        }
    }
}
