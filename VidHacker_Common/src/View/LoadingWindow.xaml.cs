/*
 * Loading window that starts an external editor through the editor process service and closes when
 * the editor reports it has rendered or has exited. SetPath must be called before the window
 * loads. On load, the window becomes a tool window, subscribes to the service's output and exit
 * events, and starts the editor. It passes the file path, the extra arguments and the origin of
 * its monitor's working area. An output line can also switch the loading text to a conversion
 * message, and both handlers are detached when the window closes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Project.Structure.SPrism;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using Utilities.Win32.Enums;
using VidHacker_Common.Utilities;

namespace VidHacker_Common.View
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
            _editorService = ServiceLocator.GetInstance<IEditorProcessService>();
        }
        /// <summary>
        /// Only stores the values; they are read when the window loads, so calling this afterwards
        /// has no effect.
        /// </summary>
        public void SetPath(string filaPath, string otherArg = null)
        {
            _filepath = filaPath;
            _otherArgs = otherArg;
        }
        private string _filepath;
        private string _otherArgs;
        private IEditorProcessService? _editorService;


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("Loading UI Loaded!!! Start Editor ");
            StartEditor();
        }

        private async void StartEditor()
        {
            // With no path nothing starts, no events are subscribed, and the window stays open.
            if (string.IsNullOrEmpty(_filepath))
            {
                return;
            }
            var hwnd = new WindowInteropHelper(this).Handle;
            int exStyle = NativeSharedMethods.GetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE);
            // Adds the tool-window extended style, which keeps the window out of the taskbar and
            // Alt+Tab.
            NativeSharedMethods.SetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE, exStyle | WindowsStyleValues.WS_EX_TOOLWINDOW);

            _editorService.OutputDataReceived += EditorService_OutputDataReceived;
            _editorService.ExitReceived += EditorService_ExitReceived;
            var myScreen = System.Windows.Forms.Screen.FromHandle(hwnd);
            // Sends the working-area origin of the monitor holding this window as "x,y"; a monitor
            // to the right of a 1920-pixel-wide primary gives "1920,0".
            var screenPosition = $"{myScreen.WorkingArea.Location.X},{myScreen.WorkingArea.Location.Y}";
            _editorService.StartEditor(_filepath, _otherArgs, screenPosition);
        }

        private void EditorService_ExitReceived(object sender, int e)
        {
            // Both service handlers switch to the main thread before touching the window.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                this.Close();
            });
        }
        public void SetLoadingKey(string key)
        {
            // Binds the text to a resource by key, so it follows resource changes; any failure is
            // swallowed and the old text stays.
            try
            {
                Loading_TB.SetResourceReference(TextBlock.TextProperty, key);
            }
            catch (Exception)
            {

            }
        }
        private void EditorService_OutputDataReceived(object? sender, string outputData)
        {
            // Matching is by case-sensitive prefix. "Rendered!" closes the window, "Convert
            // WebProject!" swaps the text, and any other line is ignored.
            if (outputData.StartsWith("Rendered!"))
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    this.Close();
                });
                return;
            }
            if (outputData.StartsWith("Convert WebProject!"))
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    SetLoadingKey("Loading_Convertting");
                });
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching both handlers stops the service from calling into or referencing the
            // closed window.
            _editorService.OutputDataReceived -= EditorService_OutputDataReceived;
            _editorService.ExitReceived -= EditorService_ExitReceived;
            base.OnClosed(e);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the horizontal centre fixed as the content resizes; growing 200 wide moves
            // Left 100 to the left.
            var wideffect = e.NewSize.Width - e.PreviousSize.Width;
            this.Left -= wideffect / 2.0;
        }
    }
}
