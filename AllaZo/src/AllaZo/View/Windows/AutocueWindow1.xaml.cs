/*
 * Shows a floating teleprompter window that scrolls user-entered text and keeps it above other
 * windows. The constructor works out a screen position, and the Loaded handler applies it through
 * Win32 calls. In Play mode a 16 ms DispatcherTimer moves the ScrollViewer down by a fixed offset
 * each tick. Pausing stops the timer and brings the editor back. Text, speed, font size,
 * transparency and colour index are written to a JSON config file on each change once loading has
 * finished, and read back on load. The window moves and resizes itself by hand from mouse events
 * on its edges and body.
 */
using Core.GA4Tracing;
using Core.Json;
using Newtonsoft.Json;
using Prism.Events;
using Project.Structure.SPrism;
using Resource;
using Resource.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.UI.AttachBehavior;
using Utilities.Win32;
using Utilities.Win32.Enums;
using static Utilities.Win32.Native;

namespace AllaZo.View.Windows
{
    /// <summary>
    /// AutocueWindow1.xaml 的交互逻辑
    /// </summary>
    public partial class AutocueWindow1 : Window
    {
        /// <summary>
        /// True only after the close button is clicked. The Loaded handler sets it to false, so
        /// code holding the window can tell a button close from any other close.
        /// </summary>
        public bool ManulClose { get; set; }

        /// <summary>
        /// One instance is reused: each SaveConfig overwrites all five fields before serializing
        /// it.
        /// </summary>
        private TelepromptModel configModel = new TelepromptModel();

        private double _targetVerticalOffset;
        private System.Windows.Threading.DispatcherTimer _smoothScrollTimer;
        /// <summary>
        /// The starting value gives an _offsetDelta of 5 × 0.016 = 0.08 px per tick until the speed
        /// slider sets a real value.
        /// </summary>
        private double _scrollSpeedPerSecond = 5; // 每秒像素数（自动滚动速度）

        private bool TouchEnd;
        /// <summary>
        /// Stays false until ReadConfig has filled the controls, so the change handlers that fire
        /// during loading do not save a half-loaded config.
        /// </summary>
        private bool _isLoaded;

        private IGA4Service _gA4;

        public AutocueWindow1(System.Windows.Rect bounds, double scale)
        {
            InitializeComponent();
            _gA4 = Project.Structure.SPrism.ServiceLocator.GetInstance<IGA4Service>();

            // Places the window 50 scaled units below the top of bounds and 550 scaled units in
            // from its right edge. For example, X=0, Width=1920 and scale 1.5 give left 1920 − 825
            // = 1095. The values are used in CustomWindow_Loaded.
            _targettop = bounds.Y + 50 * scale;
            _targetleft = bounds.X + bounds.Width - 550 * scale;

            // 建议设置定时器的帧率（例如每 16ms 一次 → 约60FPS）
            double deltaTime = 0.016; // 16ms = 0.016s
            // _offsetDelta is the number of pixels scrolled per timer tick: pixels per second
            // times the 16 ms tick length.
            _offsetDelta = _scrollSpeedPerSecond * deltaTime;
            // Speed commits are reported to _gA4 through OnSpeedCommit. The font-size commit
            // handler is registered but has an empty body.
            SlidValueCommitBehavior.AddValueCommitHandler(Slider_Speed, OnSpeedCommit);
            SlidValueCommitBehavior.AddValueCommitHandler(Slider_FontSize, OnFontsizeCommit);
        }

        private void OnFontsizeCommit(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void OnSpeedCommit(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Sends the committed speed as an integer. A slider value of 4.6 is sent as "Style:4".
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Speed", "Style:{0}".Format((int)e.NewValue));
        }

        /// <summary>
        /// Collapses the settings popup grid and all four of its panels. Every Unchecked handler
        /// calls this.
        /// </summary>
        private void CleanSecond()
        {
            Second_Grid.Visibility = Visibility.Collapsed;
            SpeedSettingBorder.Visibility = Visibility.Collapsed;
            FontSizeBorder.Visibility = Visibility.Collapsed;
            ForegroundBorder.Visibility = Visibility.Collapsed;
            BackgroundBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The four toggles act as a mutually exclusive group. The others are unchecked first, and
        /// their Unchecked handlers run CleanSecond. Only then is this panel shown. In the reverse
        /// order, CleanSecond would hide the panel just shown.
        /// </summary>
        private void Speed_TG_Checked(object sender, RoutedEventArgs e)
        {
            FontSize_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            Transparent_TG.IsChecked = false;
            Second_Grid.Visibility = Visibility.Visible;
            SpeedSettingBorder.Visibility = Visibility.Visible;
            // The popup is 167 wide for the speed, size and background panels and 238 for the
            // colour panel. AlignHelper then lines its left edge up with the toggle that opened
            // it.
            SecondBd.Width = 167;
            AlignHelper.SetAlignLeftWith(this.SecondBd, this.Speed_TG);
        }

        private void FontSize_TG_Checked(object sender, RoutedEventArgs e)
        {
            Speed_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            Transparent_TG.IsChecked = false;
            Second_Grid.Visibility = Visibility.Visible;
            FontSizeBorder.Visibility = Visibility.Visible;
            SecondBd.Width = 167;
            AlignHelper.SetAlignLeftWith(this.SecondBd, this.FontSize_TG);
        }

        private void FontSize_TG_Unchecked(object sender, RoutedEventArgs e)
        {
            CleanSecond();
        }

        private void FontColor_TG_Checked(object sender, RoutedEventArgs e)
        {
            Speed_TG.IsChecked = false;
            FontSize_TG.IsChecked = false;
            Transparent_TG.IsChecked = false;
            Second_Grid.Visibility = Visibility.Visible;
            ForegroundBorder.Visibility = Visibility.Visible;
            SecondBd.Width = 238;
            AlignHelper.SetAlignLeftWith(this.SecondBd, this.FontColor_TG);
        }

        private void FontColor_TG_Unchecked(object sender, RoutedEventArgs e)
        {
            CleanSecond();
        }

        private void Transparent_TG_Checked(object sender, RoutedEventArgs e)
        {
            Speed_TG.IsChecked = false;
            FontSize_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            Second_Grid.Visibility = Visibility.Visible;
            BackgroundBorder.Visibility = Visibility.Visible;
            SecondBd.Width = 167;
            AlignHelper.SetAlignLeftWith(this.SecondBd, this.Transparent_TG);
        }

        private void Transparent_TG_Unchecked(object sender, RoutedEventArgs e)
        {
            CleanSecond();
        }

        private void Speed_TG_Unchecked(object sender, RoutedEventArgs e)
        {
            CleanSecond();
        }

        /// <summary>
        /// Any press on the text area closes whichever settings panel is open, through the toggles'
        /// Unchecked handlers.
        /// </summary>
        private void TextContentBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Speed_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            FontSize_TG.IsChecked = false;
            Transparent_TG.IsChecked = false;
        }

        public string GetGALable()
        {
            // Builds the tracking label from the mode, the one-based colour index and the integer
            // speed. When playing with colour index 2 and speed 4 it reads "Speak:Play;Speak
            // Style:C:3-S:4".
            return "Speak:{0}".Format(isPlaying ? "Play" : "Edit") + ";" + "Speak Style:{0}".Format("C:{0}".Format(ColorItems.SelectedIndex + 1) + "-" + "S:{0}".Format((int)Slider_Speed.Value));
        }

        /// <summary>
        /// Set by SetRecording and SetNoRecording. While true, the text stays read-only even when
        /// paused.
        /// </summary>
        private bool _isRecording;
        private bool isPlaying;
        /// <summary>
        /// Pixels added to VerticalOffset on each SmoothScroll tick.
        /// </summary>
        private double _offsetDelta;
        private readonly double _targettop;
        private readonly double _targetleft;

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ManulClose = false;
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Show", "");
            // Handle is zero until this point, so the Win32 calls below must not run before
            // Loaded.
            this.Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int styles = NativeSharedMethods.GetWindowLong(this.Handle, WindowsStyleValues.GWL_EXSTYLE);
            // Adds the topmost and tool-window extended styles to the existing ones. The
            // tool-window style keeps the window off the taskbar and out of Alt+Tab.
            NativeSharedMethods.SetWindowLong(this.Handle, WindowsStyleValues.GWL_EXSTYLE, styles | WindowsStyleValues.WS_EX_TOPMOST | WindowsStyleValues.WS_EX_TOOLWINDOW);
            // IntPtr(-1) is HWND_TOPMOST. SWP_NOSIZE makes Win32 ignore the zero width and height,
            // so only the position computed in the constructor is applied.
            NativeSharedMethods.SetWindowPos(this.Handle, new IntPtr(-1), (int)(_targetleft), (int)(_targettop), 0, 0, SWPFlags.SWP_NOSIZE);

            // WDA_EXCLUDEFROMCAPTURE is only supported from Windows 10 build 19041. On older
            // systems the window stays visible to screen capture.
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(this.Handle, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }

            // The gradient mask is kept so Play can apply it to the ScrollViewer and Pause can
            // remove it.
            _OpacityMask = ContentScrollViewer.FindResource("ScrollMask") as LinearGradientBrush;
            if (ContentScrollViewer != null)
            {
                _smoothScrollTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(16)
                };
                _smoothScrollTimer.Tick += SmoothScroll;
            }
            // Runs before _isLoaded becomes true. The control changes made in ReadConfig therefore
            // do not trigger SaveConfig.
            ReadConfig();
            Content_TB.Focus();
            _isLoaded = true;
        }

        private void ReadConfig()
        {
            var path = ApplicationTool.GetAppTelepromptConfigPath();
            // A missing file and an unreadable file both give null. In either case only the colour
            // index is set, to 0, and the other controls keep their XAML defaults.
            TelepromptModel model = path.IsExistsFile() ? TryReadModel(path) : null;
            if (model != null)
            {
                // Setting these controls raises their change handlers. Slider_Speed_ValueChanged
                // recomputes _offsetDelta from the stored speed here.
                Content_TB.Text = model.Content;
                Slider_Speed.Value = model.Speed;
                Slider_FontSize.Value = model.FontSize;
                Slider_Transparent.Value = model.Transparency;
                ColorItems.SelectedIndex = model.Foreground;
            }
            else
            {
                ColorItems.SelectedIndex = 0;
            }
        }

        private static TelepromptModel TryReadModel(string path)
        {
            try
            {
                // Any read or parse exception becomes null, and ReadConfig treats that the same as
                // a missing file.
                return Core.Json.calriVioJsonConvert.DeserializeObject<TelepromptModel>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Makes parent the owner. With no owner, turning Topmost off and on again reapplies the
        /// topmost state.
        /// </summary>
        public void NoticeRecordWindow(Window parent)
        {
            Console.WriteLine($"Owner is :" + parent?.Title);
            this.Owner = parent;
            if (parent == null)
            {
                Topmost = false;
                Topmost = true;
            }
        }

        /// <summary>
        /// Called from each change handler once _isLoaded is set. It snapshots all five settings
        /// from the controls, so each save writes the full current state.
        /// </summary>
        private void SaveConfig()
        {
            var path = ApplicationTool.GetAppTelepromptConfigPath();
            configModel.Content = Content_TB.Text;
            configModel.Speed = Slider_Speed.Value;
            configModel.FontSize = Slider_FontSize.Value;
            configModel.Transparency = Slider_Transparent.Value;
            configModel.Foreground = ColorItems.SelectedIndex;
            string json = Core.Json.calriVioJsonConvert.SerializeObject(configModel);
            try
            {
                // A failed write is swallowed, so the window keeps working without saving.
                File.WriteAllText(path, json);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs every 16 ms while playing. A step that would pass ScrollableHeight is not taken, so
        /// scrolling halts within one _offsetDelta of the end while the timer keeps ticking.
        /// </summary>
        private void SmoothScroll(object sender, EventArgs e)
        {
            if (ContentScrollViewer == null) return;
            double targetOffset = ContentScrollViewer.VerticalOffset + _offsetDelta;
            if (targetOffset <= ContentScrollViewer.ScrollableHeight)
            {
                ContentScrollViewer.ScrollToVerticalOffset(targetOffset);
            }
        }

        private void PlayPauseBtn_Checked(object sender, RoutedEventArgs e)
        {
            isPlaying = true;
            PlayPauseBtn.ToolTip = ResourceManager.GetResourceValue("SpeechNote_Paus");
            // The tracking label records whether recording is active and the text length in
            // characters.
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Play", "Status:{0}".Format(_isRecording ? "Rec" : "Else") + ";" + "Text:{0}".Format(Content_TB.Text.Length));

            if (ContentScrollViewer == null) return;
            // TouchEnd forces a restart from the top when play begins.
            if (TouchEnd)
            {
                ContentScrollViewer.ScrollToTop();
            }
            TouchEnd = false;
            VisualLine_Panel.Visibility = Visibility.Visible;
            ContentScrollViewer.OpacityMask = _OpacityMask;
            // The text is read-only during playback so clicks and keys cannot edit it while it
            // scrolls.
            Content_TB.IsReadOnly = true;
            _smoothScrollTimer.Start();
            SettingHidden();
            Editor_Grid.Visibility = Visibility.Collapsed;
            SuffixBorder.Visibility = Visibility.Visible;
            // The trailing border gets the window height minus 212, so a 500-high window gives
            // 288. Its height lets the last line scroll up past the fade mask.
            // CustomWindow_SizeChanged keeps the same formula.
            SuffixBorder.Height = this.ActualHeight - 500 + 288;
            ContentScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        private void PlayPauseBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            PlayPauseBtn.ToolTip = ResourceManager.GetResourceValue("SpeechNote_Play");
            isPlaying = false;
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Pause", "");

            if (ContentScrollViewer == null) return;
            _smoothScrollTimer.Stop();
            VisualLine_Panel.Visibility = Visibility.Hidden;
            ContentScrollViewer.OpacityMask = null;
            // After pausing, the text becomes editable only when no recording is running.
            if (!_isRecording)
            {
                Content_TB.IsReadOnly = false;
            }
            else
            {
                Content_TB.IsReadOnly = true;
            }

            Editor_Grid.Visibility = Visibility.Visible;
            ContentScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
        }

        private void Slider_Speed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to an integer and multiplied by 20. A value of 4.7
            // gives 80 px/s, which is 1.28 px per 16 ms tick.
            _scrollSpeedPerSecond = (int)e.NewValue * 20;
            double deltaTime = 0.016;
            _offsetDelta = _scrollSpeedPerSecond * deltaTime;
            if (_isLoaded)
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Resetting the sliders and colour raises their change handlers. Since _isLoaded is true
        /// by then, the reset values are saved to the config.
        /// </summary>
        private void ResetSetting_Click(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Reset", "");
            Speed_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            FontSize_TG.IsChecked = false;
            CleanSecond();
            Slider_FontSize.Value = 1;
            Slider_Speed.Value = 4;
            ColorItems.SelectedIndex = 0;
        }

        /// <summary>
        /// Losing activation closes any open settings popup.
        /// </summary>
        private void CustomWindow_Deactivated(object sender, EventArgs e)
        {
            Speed_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            FontSize_TG.IsChecked = false;
            CleanSecond();
        }

        private void CustomWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SuffixBorder.Height = e.NewSize.Height - 500 + 288;
            // Re-aligns the popup under its toggle after the window size changes.
            AlignHelper.UpdateAlign(SecondBd);
        }

        private void SecondBd_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AlignHelper.UpdateAlign(SecondBd);
        }

        private void Content_TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isLoaded)
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Reports the newly added item through the Style field and puts keyboard focus back in the
        /// text box.
        /// </summary>
        private void ColorItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isLoaded)
            {
                SaveConfig();
            }
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Color", "Style:{0}".Format(e.AddedItems[0]), false, "");
            Content_TB.Focus();
        }

        private void Slider_FontSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isLoaded)
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// During playback the scrollbar is visible only while the pointer is over the text area.
        /// In edit mode it stays on Auto both on enter and on leave.
        /// </summary>
        private void TextContentBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (isPlaying)
            {
                ScrollViewer.SetVerticalScrollBarVisibility(ContentScrollViewer, ScrollBarVisibility.Visible);
            }
            else
            {
                ScrollViewer.SetVerticalScrollBarVisibility(ContentScrollViewer, ScrollBarVisibility.Auto);
            }
        }

        private void TextContentBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isPlaying)
            {
                ScrollViewer.SetVerticalScrollBarVisibility(ContentScrollViewer, ScrollBarVisibility.Hidden);
            }
            else
            {
                ScrollViewer.SetVerticalScrollBarVisibility(ContentScrollViewer, ScrollBarVisibility.Auto);
            }
        }

        /// <summary>
        /// Locks the text for the recording session and turns off the tooltips of the settings
        /// controls.
        /// </summary>
        public void SetRecording()
        {
            _isRecording = true;
            Content_TB.IsReadOnly = true;
            ToolTipService.SetIsEnabled(Speed_TB, false);
            ToolTipService.SetIsEnabled(FontSize_TG, false);
            ToolTipService.SetIsEnabled(FontColor_TG, false);
            ToolTipService.SetIsEnabled(Reset_Btn, false);
        }

        public void SetNoRecording()
        {
            _isRecording = false;
            // The text is unlocked only when play is explicitly unchecked. While playing it stays
            // read-only until pause.
            if (PlayPauseBtn.IsChecked == false)
            {
                Content_TB.IsReadOnly = false;
            }
            ToolTipService.SetIsEnabled(Speed_TB, true);
            ToolTipService.SetIsEnabled(FontSize_TG, true);
            ToolTipService.SetIsEnabled(FontColor_TG, true);
            ToolTipService.SetIsEnabled(Reset_Btn, true);
        }

        private void Content_TB_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A triple click selects the whole line holding the caret: from the first character of
            // that line for the length of GetLineText. Setting Handled stops the TextBox from
            // doing its own processing of that click.
            if (e.ClickCount == 3)
            {
                System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
                if (textBox != null)
                {
                    textBox.Focus();
                    int caretIndex = textBox.CaretIndex;
                    int lineIndex = textBox.GetLineIndexFromCharacterIndex(caretIndex);
                    int lineStart = textBox.GetCharacterIndexFromLineIndex(lineIndex);
                    string lineText = textBox.GetLineText(lineIndex);
                    textBox.Select(lineStart, lineText.Length);
                    e.Handled = true;
                }
            }
            else if (e.ClickCount == 1 && isPlaying)
            {
                Editor_Grid.Visibility = Visibility.Visible;
            }
        }

        private void Content_TB_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isPlaying)
            {
                Editor_Grid.Visibility = Visibility.Collapsed;
                SettingHidden();
            }
        }

        private void SettingHidden()
        {
            Speed_TG.IsChecked = false;
            FontColor_TG.IsChecked = false;
            FontSize_TG.IsChecked = false;
            CleanSecond();
        }

        /// <summary>
        /// The timer is stopped only when no handler has cancelled the close. The close event is
        /// tracked in both cases.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                _smoothScrollTimer?.Stop();
            }
            _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Close", "");
        }

        /// <summary>
        /// When the caret moves onto the last line, the view is pulled down to ScrollableHeight −
        /// SuffixBorder.Height + 62, so that line is not left hidden behind the trailing border. If
        /// the view is already further down, it is left where it is.
        /// </summary>
        private void Content_TB_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (CheckIfCaretOnLastLine(Content_TB))
            {
                double maxOffset = ContentScrollViewer.ScrollableHeight - SuffixBorder.Height + 62;
                if (ContentScrollViewer.VerticalOffset > maxOffset)
                {
                    return;
                }
                ContentScrollViewer.ScrollToVerticalOffset(maxOffset);
            }
        }

        private bool CheckIfCaretOnLastLine(System.Windows.Controls.TextBox textBox)
        {
            // An empty line count is treated as "not on the last line".
            if (textBox.LineCount == 0) return false;

            int currentCharIndex = textBox.CaretIndex;
            int currentLineIndex = textBox.GetLineIndexFromCharacterIndex(currentCharIndex);
            int lastLineIndex = textBox.LineCount - 1;

            if (currentLineIndex == lastLineIndex)
            {
                return true;
            }

            return false;
        }

        private void DockPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isPlaying)
            {
                Editor_Grid.Visibility = Visibility.Visible;
            }
        }

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Which edge or corner a resize drag moves. GetResizeDirection sets it on mouse move, and
        /// the left-button handlers read and reset it.
        /// </summary>
        private enum ResizeDirection
        {
            None,
            Left,      // 左
            Right,     // 右
            Top,       // 上
            Bottom,    // 下
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        private const int resizeBorder = 6; // 边缘判定宽度,定死，不随DPI变化

        /// <summary>
        /// Screen cursor position in device pixels, recorded when a resize starts. Window_MouseMove
        /// measures deltas from it.
        /// </summary>
        private POINT initialMousePosition;

        private ResizeDirection resizeDir = ResizeDirection.None;

        private bool isResizing = false;
        private double initialWidth;
        private double initialHeight;
        private double initialMouseX;
        private double initialMouseY;
        private double initialLeft;
        private double initialTop;
        private LinearGradientBrush _OpacityMask;

        /// <summary>
        /// A resize starts only if the last mouse move found the pointer on an edge. The window
        /// size, position and cursor are saved so each move can be computed from the start rather
        /// than added up step by step.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            POINT pos = new POINT();
            if (resizeDir != ResizeDirection.None)
            {
                isResizing = true;
                ContentScrollViewer.Width = this.Width - 45;
                NativeSharedMethods.GetCursorPos(out pos);
                initialMousePosition = pos;
                initialWidth = this.Width;
                initialHeight = this.Height;
                initialLeft = this.Left;
                initialTop = this.Top;
                // Capturing the mouse keeps MouseMove events arriving while the pointer is outside
                // the window during the drag.
                this.CaptureMouse(); // 捕获鼠标，防止拖出窗口
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos;
            // When no resize is in progress, mouse moves only update the edge under the pointer
            // and the cursor shape.
            if (!isResizing)
            {
                mousePos = e.GetPosition(this); // 相对窗口的坐标
                resizeDir = GetResizeDirection(mousePos);
                SetCursor(resizeDir);
                return;
            }

            POINT cursorPos = new POINT();
            NativeSharedMethods.GetCursorPos(out cursorPos);

            PresentationSource source = PresentationSource.FromVisual(this);
            double dpiScaleX = source?.CompositionTarget != null ? source.CompositionTarget.TransformToDevice.M11 : 1.0;
            double dpiScaleY = source?.CompositionTarget != null ? source.CompositionTarget.TransformToDevice.M22 : 1.0;
            // GetCursorPos works in device pixels and Width/Left work in DIPs, so deltas are
            // divided by the DPI scale. A 30-pixel drag at 150% becomes 20 DIPs.
            double deltaX = (cursorPos.X - initialMousePosition.X) / dpiScaleX;
            double deltaY = (cursorPos.Y - initialMousePosition.Y) / dpiScaleY;
            Console.WriteLine($"DX :<{deltaX}>");
            double newWidth = this.Width;
            double newHeight = this.Height;
            double newLeft = this.Left;
            double newTop = this.Top;
            switch (resizeDir)
            {
                case ResizeDirection.Right:
                    newWidth = initialWidth + deltaX;
                    break;

                // For left and top edges, size and position move in opposite directions by the
                // same delta, so the opposite edge stays fixed. Dragging the left edge 20 DIPs
                // left adds 20 to the width and subtracts 20 from Left.
                case ResizeDirection.Left:
                    newWidth = initialWidth - deltaX;
                    newLeft = initialLeft + deltaX;
                    break;

                case ResizeDirection.Bottom:
                    newHeight = initialHeight + deltaY;
                    break;

                case ResizeDirection.Top:
                    newHeight = initialHeight - deltaY;
                    newTop = initialTop + deltaY;
                    break;

                case ResizeDirection.TopLeft:
                    newWidth = initialWidth - deltaX;
                    newHeight = initialHeight - deltaY;
                    newLeft = initialLeft + deltaX;
                    newTop = initialTop + deltaY;
                    break;

                case ResizeDirection.TopRight:
                    newWidth = initialWidth + deltaX;
                    newHeight = initialHeight - deltaY;
                    newTop = initialTop + deltaY;
                    break;

                case ResizeDirection.BottomLeft:
                    newWidth = initialWidth - deltaX;
                    newHeight = initialHeight + deltaY;
                    newLeft = initialLeft + deltaX;
                    break;

                case ResizeDirection.BottomRight:
                    newWidth = initialWidth + deltaX;
                    newHeight = initialHeight + deltaY;
                    break;
            }
            Console.WriteLine($"new Width :<{newWidth}>");
            // Width and Left are applied together, and only while within MinWidth..MaxWidth. This
            // keeps a blocked width change from still moving the window. Height and Top work the
            // same way.
            if (newWidth >= this.MinWidth && newWidth <= this.MaxWidth)
            {
                this.Width = newWidth;
                this.Left = newLeft;
            }

            if (newHeight >= this.MinHeight && newHeight <= this.MaxHeight)
            {
                this.Height = newHeight;
                this.Top = newTop;
            }
        }

        private void SetCursor(ResizeDirection dir)
        {
            switch (dir)
            {
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    this.Cursor = Cursors.SizeWE;
                    break;

                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    this.Cursor = Cursors.SizeNS;
                    break;

                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    this.Cursor = Cursors.SizeNWSE;
                    break;

                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                    this.Cursor = Cursors.SizeNESW;
                    break;

                default:
                    this.Cursor = Cursors.Arrow;
                    break;
            }
        }

        /// <summary>
        /// 计算光标在哪个边缘
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        private ResizeDirection GetResizeDirection(Point pos)
        {
            // Tested in window-relative DIPs against the 6-unit band. Corners are checked first,
            // so (3,3) gives TopLeft rather than Left or Top.
            bool isLeft = pos.X <= resizeBorder;
            bool isRight = pos.X >= this.ActualWidth - resizeBorder;
            bool isTop = pos.Y <= resizeBorder;
            bool isBottom = pos.Y >= this.ActualHeight - resizeBorder;

            if (isLeft && isTop) return ResizeDirection.TopLeft;
            if (isRight && isTop) return ResizeDirection.TopRight;
            if (isLeft && isBottom) return ResizeDirection.BottomLeft;
            if (isRight && isBottom) return ResizeDirection.BottomRight;

            if (isLeft) return ResizeDirection.Left;
            if (isRight) return ResizeDirection.Right;
            if (isTop) return ResizeDirection.Top;
            if (isBottom) return ResizeDirection.Bottom;

            return ResizeDirection.None;
        }

        /// <summary>
        /// Ends any resize, fixes the content width at the window width minus 45, and clears the
        /// captured direction. The next move then recomputes the edge.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isResizing = false;
            ContentScrollViewer.Width = this.Width - 45;
            this.ReleaseMouseCapture();
            resizeDir = ResizeDirection.None;
            this.Cursor = Cursors.Arrow;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ManulClose = true;
            Close();
        }

        /// <summary>
        /// With a single line of text, PreBorder takes the height left after the text, the trailing
        /// border and 87 units. This pushes the line toward the reading position.
        /// </summary>
        private void Content_TB_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Content_TB.LineCount == 1)
            {
                PreBorder.Height = this.ActualHeight - Content_TB.ActualHeight - SuffixBorder.ActualHeight - 87;
            }
        }

        /// <summary>
        /// In edit mode, clicking the space above the text puts the caret at the start. Clicking
        /// the space below puts it at the end.
        /// </summary>
        private void PreBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isPlaying)
            {
                Content_TB.Focus();
                Content_TB.Select(0, 0);
            }
        }

        private void SuffixBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isPlaying)
            {
                Content_TB.Focus();
                Content_TB.Select(Content_TB.Text.Length, 0);
            }
        }

        private void Slider_Transparent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider is read as a percentage of alpha over a near-black colour. A value of 50
            // gives 127.5, which the byte cast truncates to 127.
            Color color = Color.FromArgb((byte)(e.NewValue / 100 * 255), (byte)(8), (byte)(8), (byte)(8));
            ShadowBorder.Background = new SolidColorBrush(color);
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point positionRelativeToButton = e.GetPosition(sender as UIElement);

            // Dragging the window starts only on a left press more than 6 units below the top
            // edge, so it does not clash with the resize band. The press must also be left of X =
            // 466, which is 500 − 34 measured from the sender's left.
            if (positionRelativeToButton.Y > resizeBorder && (500 - positionRelativeToButton.X) > 34 && e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
