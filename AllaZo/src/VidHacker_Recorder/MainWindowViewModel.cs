/*
 * Backs the recorder's main window with a floating tip, a command that opens a single teleprompter
 * window, and hooks that re-parent, re-raise, query or close it. The one teleprompter lives in
 * _autocue: OnOpenAutocue creates it lazily on the main window's monitor, and its Closed handler
 * clears the field so the next command builds a fresh one. Its owner is DeviceVM._AutocueParen
 * once NoticeParen has supplied a record window, otherwise the window given to ReTopMostAutocue.
 */
using Core.GA4Tracing;
using AllaZo.View.Windows;
using AllaZo.ViewModel.UserControls;
using Prism.Commands;
using Resource.Utilities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.Events;
using VidHacker_Common.ViewModel;
using Utilities.AppTool;
using Utilities.ProcessOperation;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using Utilities.Extensions;
using VidHacker_Recorder.View.Windows;

using WinForms = System.Windows.Forms;
namespace VidHacker_Recorder
{
    class MainWindowViewModel : ModuleBase
    {
        private Visibility _flootTipVisibility = Visibility.Collapsed;
        public Visibility FlootTipVisibility { get => _flootTipVisibility; set => SetProperty(ref _flootTipVisibility, value); }
        private string _flootMessage;
        public string FlootMessage { get => _flootMessage; set => SetProperty(ref _flootMessage, value); }
        public ICommand OpenAutocueCommand { get; internal set; }

        internal AutocueWindow1 _autocue;
        internal MainWindow MainWindow;
        internal DeviceControlViewModel DeviceVM;
        private IGA4Service _gA4;
        /// <summary>
        /// Subscribes OnExist to the quit event and builds the device view model against the same
        /// window; MainWindow must be set before OnOpenAutocue runs.
        /// </summary>
        public MainWindowViewModel(MainWindow mainWindow)
        {
            _gA4 = Project.Structure.SPrism.ServiceLocator.GetInstance<IGA4Service>();
            DeviceVM = new DeviceControlViewModel(mainWindow);
            EventTool.GetEvent<EventQuitSoftware>().Subscribe(OnExist);
            OpenAutocueCommand = new DelegateCommand<object>(OnOpenAutocue);
            MainWindow = mainWindow;

        }
        /// <summary>
        /// Parameter "0" is reported as "Main", anything else as "Rec". Below Windows 10 build
        /// 19041 only the low-version tip is shown; an existing teleprompter is just activated.
        /// </summary>
        private void OnOpenAutocue(object obj)
        {
            var str = obj.ToString();
            if (!OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                _gA4.Tracing("Teleprompter", "Teleprompter_Click", "Way:{0}".Format(str == "0" ? "Main" : "Rec") + ";" + "Result:{0}".Format("Low"));
                FlootMessage = ResourceManager.GetResourceValue("SpeechNote_LowVersion_Tip");
                FlootTipVisibility = Visibility.Visible;
                return;
            }
            _gA4?.Tracing("Teleprompter", "Teleprompter_Click", "Way:{0}".Format(str == "0" ? "Main" : "Rec") + ";" + "Result:{0}".Format("Else"));
            if (_autocue != null)
            {
                _autocue.Activate();
                return;
            }
            // Nothing opens unless the screen is found and reports an X DPI; the ratio is DPI over
            // 96 (144 gives 1.5) and the rectangle is the full screen bounds.
            var wFScreen = WinForms.Screen.FromHandle(MainWindow.Handle);
            if (wFScreen != null)
            {
                var screenDpi = MainWindow.DpiInformation;
                if (screenDpi.MonitorDpiX != null)
                {
                    var _dpiRatio = screenDpi.MonitorDpiX.Value / 96;
                    var rect = new Rect(wFScreen.Bounds.X, wFScreen.Bounds.Y, (double)wFScreen.Bounds.Width, (double)wFScreen.Bounds.Height);
                    _autocue = new AutocueWindow1(rect, _dpiRatio);
                    _autocue.Closed += _autocue_Closed;
                    if (DeviceVM._AutocueParen != null)
                        _autocue.Owner = DeviceVM._AutocueParen;
                    _autocue.Show();
                    // Registered after Show because it needs the window handle; _autocue_Closed
                    // removes it again.
                    ShowDialogHelper.AddHwndToForceEnableList(_autocue, _autocue.Handle);
                }
            }
        }



        private class MediaInfo
        {
            public int Width { get; set; }
            public int Height { get; set; }
        }
        /// <summary>
        /// Nulling the field lets the next open command build a new window.
        /// </summary>
        private void _autocue_Closed(object sender, EventArgs e)
        {
            ShowDialogHelper.RemoveHwndFromForceEnableList(_autocue);
            _autocue = null;
        }
        /// <summary>
        /// Later opens and ReTopMostAutocue use this window as owner; an open teleprompter is told
        /// at once.
        /// </summary>
        internal void NoticeParen(RecordWindow parent)
        {
            DeviceVM._AutocueParen = parent;
            if (_autocue != null)
                _autocue.NoticeRecordWindow(parent);
        }
        /// <summary>
        /// Returns "Speak:Close" when no teleprompter is open.
        /// </summary>
        internal string GetAutocueGA()
        {
            if (_autocue != null)
                return _autocue.GetGALable();
            return "Speak:{0}".Format("Close");
        }
        internal void CloseAutocue()
        {
            if (_autocue != null)
                _autocue.Close();
        }
        /// <summary>
        /// A known record window takes ownership and the passed window is left alone; otherwise the
        /// passed window owns it and its Topmost is toggled to raise it again.
        /// </summary>
        internal void ReTopMostAutocue(Window window)
        {
            if (_autocue != null)
            {
                if (DeviceVM._AutocueParen != null)
                {
                    _autocue.Owner = DeviceVM._AutocueParen;
                    return;
                }
                _autocue.Owner = window;
                window.Topmost = false;
                window.Topmost = true;
            }
        }

        /// <summary>
        /// On the UI thread it clears the cache and requests shutdown, then a background task kills
        /// the current process by id after 3000 ms.
        /// </summary>
        void OnExist()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                ApplicationTool.ClearCachePath();
                App.Current.Shutdown();
                var delayTask = Task.Run(async () =>
                {
                    await Task.Delay(3000);
                    ProcessTool.KillProcess(Process.GetCurrentProcess().Id, "");
                });
            });

        }
        /// <summary>
        /// Detaches the teleprompter from its owner without closing it.
        /// </summary>
        internal void CheckAutocue()
        {
            if (_autocue != null)
                _autocue.Owner = null;
        }
    }
}
