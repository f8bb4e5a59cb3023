/*
 * Shows a floating teleprompter window that scrolls editable text upward at a chosen speed and
 * keeps its settings in a JSON file between sessions. On load it pins itself above other windows
 * near the top-right of the given bounds, reads the saved settings, and only then enables saving.
 * A 16 ms timer moves the scroll viewer by a fixed step that the speed slider recomputes. The
 * play/pause toggle switches between an editing layout and a playback layout, while SetRecording
 * and SetNoRecording lock or unlock editing. Three setting toggles share one pop-out panel and act
 * as a mutually exclusive group.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.IO;
using Utilities.AppTool;
using Core.GA4Tracing;
using Project.Structure.SPrism;
using Utilities.UI.AttachBehavior;
using Resource.Utilities;
using Utilities.Extensions;
using UI.Controls.Controls;
using Utilities.Win32;
using Core.Json;
using Newtonsoft.Json;
using Utilities.Win32.Enums;

namespace AllaZo.View.Windows;

public partial class AutocueWindow : UI.Controls.Controls.CustomWindow
{
    /// <summary>
    /// Reused for every save; each save overwrites all four fields from the controls.
    /// </summary>
    private readonly TelepromptModel configModel = new();

    private double _targetVerticalOffset;
    /// <summary>
    /// Pixels per second; the initial 5 only applies until the speed slider raises its first
    /// ValueChanged.
    /// </summary>
    private double _scrollSpeedPerSecond = 5;

    private DispatcherTimer _smoothScrollTimer;
    private bool TouchEnd;
    private bool _isLoaded;

    private readonly IGA4Service _gA4;

    private bool _isRecording;

    private bool isPlaying;
    /// <summary>
    /// Pixels added per timer tick, equal to the per-second speed times 0.016 s.
    /// </summary>
    private double _offsetDelta;
    /// <summary>
    /// Screen position applied in the Loaded handler, for example bounds (0,0,1920,1080) at scale
    /// 1.5 gives top 75 and left 1920 - 825 = 1095.
    /// </summary>
    private readonly double _targettop;
    private readonly double _targetleft;

    [SuppressMessage("Style", "CA1806:Do not ignore method results", Justification = "<Pending>")]
    public AutocueWindow(Rect bounds, double scale)
    {
        InitializeComponent();
        _gA4 = ServiceLocator.GetInstance<IGA4Service>();
        _targettop = bounds.Y + (50 * scale);
        _targetleft = (bounds.X + bounds.Width - (550 * scale));

        // 计算每帧的偏移量，这里使用16ms作为时间间隔，与DispatcherTimer的Interval保持一致
        const double timeDelta = 16 / 1000.0; // 16ms转换为秒
        _offsetDelta = _scrollSpeedPerSecond * timeDelta;

        // Speed commits are reported to analytics; font size commits currently do nothing.
        SlidValueCommitBehavior.AddValueCommitHandler(Slider_Speed, OnSpeedCommit);
        SlidValueCommitBehavior.AddValueCommitHandler(Slider_FontSize, OnFontsizeCommit);
    }


    private void OnFontsizeCommit(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
    }

    private void OnSpeedCommit(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
         _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Speed", $"Style:{(int)e.NewValue}");
    }

    #region Toggle Setting

    /// <summary>
    /// Hides the pop-out grid and all three setting panels together.
    /// </summary>
    private void CleanSecond()
    {
        Second_Grid.Visibility = Visibility.Collapsed;
        SpeedSettingBorder.Visibility = Visibility.Collapsed;
        FontSizeBorder.Visibility = Visibility.Collapsed;
        ForegroundBorder.Visibility = Visibility.Collapsed;
    }

    private void Speed_TG_Checked(object sender, RoutedEventArgs e)
    {
        // The other toggles are unchecked first because their Unchecked handlers call CleanSecond;
        // showing this panel afterwards keeps it from being hidden again.
        FontSize_TG.IsChecked = false;
        FontColor_TG.IsChecked = false;
        Second_Grid.Visibility = Visibility.Visible;
        SpeedSettingBorder.Visibility = Visibility.Visible;
        // Width differs per panel: 167 for speed and font size, 238 for colours.
        SecondBd.Width = 167;
        AlignHelper.SetAlignLeftWith(SecondBd, Speed_TG);
    }

    private void FontSize_TG_Checked(object sender, RoutedEventArgs e)
    {
        Speed_TG.IsChecked = false;
        FontColor_TG.IsChecked = false;
        Second_Grid.Visibility = Visibility.Visible;
        FontSizeBorder.Visibility = Visibility.Visible;
        SecondBd.Width = 167;
        AlignHelper.SetAlignLeftWith(SecondBd, FontSize_TG);
    }

    private void FontSize_TG_Unchecked(object sender, RoutedEventArgs e)
    {
        CleanSecond();
    }

    private void FontColor_TG_Checked(object sender, RoutedEventArgs e)
    {
        Speed_TG.IsChecked = false;
        FontSize_TG.IsChecked = false;
        Second_Grid.Visibility = Visibility.Visible;
        ForegroundBorder.Visibility = Visibility.Visible;
        SecondBd.Width = 238;
        AlignHelper.SetAlignLeftWith(SecondBd, FontColor_TG);
    }

    private void FontColor_TG_Unchecked(object sender, RoutedEventArgs e)
    {
        CleanSecond();
    }

    private void Speed_TG_Unchecked(object sender, RoutedEventArgs e)
    {
        CleanSecond();
    }

    /// <summary>
    /// Clicking into the text area closes any open setting panel.
    /// </summary>
    private void TextContentBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        Speed_TG.IsChecked = false;
        FontColor_TG.IsChecked = false;
        FontSize_TG.IsChecked = false;
    }

    #endregion

    /// <summary>
    /// Builds an analytics label, for example while playing with colour index 2 and speed 4.6 it
    /// returns "Speak:Play;Speak Style:C:3-S:4".
    /// </summary>
    public string GetGALable()
    {
        string result = $"Speak:{(isPlaying ? "Play" : "Edit")}";

        result +=  ";" + $"Speak Style:{$"C:{ColorItems.SelectedIndex + 1}" + "-" + $"S:{(int)Slider_Speed.Value}"}";

        return result;
    }

    #region Handles

    private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
    {

        _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Show", "");

        // Adds topmost and tool-window extended styles, so the window stays above others and is
        // treated as a tool window.
        int exStyle = NativeSharedMethods.GetWindowLong(Handle, WindowsStyleValues.GWL_EXSTYLE);
        NativeSharedMethods.SetWindowLong(Handle, WindowsStyleValues.GWL_EXSTYLE, exStyle | WindowsStyleValues.WS_EX_TOPMOST | WindowsStyleValues.WS_EX_TOOLWINDOW);
        // HWND -1 is HWND_TOPMOST; SWP_NOSIZE keeps the current size and only moves the window.
        NativeSharedMethods.SetWindowPos(Handle, new IntPtr(-1), (int)_targetleft, (int)_targettop,
              0, 0, SWPFlags.SWP_NOSIZE);
        // Capture exclusion is requested only on Windows 10 build 19041 or later.
        if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
        {
            //need WDA_EXCLUDEFROMCAPTURE!!!
            Win32API.SetWindowDisplayAffinity(Handle, (uint)CaptureExcludeType.WDA_EXCLUDEFROMCAPTURE);
        }

        // Without a scroll viewer no timer exists, which is why the play handlers return early
        // when it is null.
        if (ContentScrollViewer != null)
        {
            _smoothScrollTimer = new()
            {
                Interval = TimeSpan.FromMilliseconds(16)//60hz的屏幕
            };
            _smoothScrollTimer.Tick += SmoothScroll;
        }

        // _isLoaded is set only after ReadConfig, so the change handlers fired while loading
        // values do not write a half-restored config back to disk.
        ReadConfig();
        Content_TB.Focus();
        _isLoaded = true;
    }

    /// <summary>
    /// Applies saved content, speed, font size and colour; with no file only the colour index is
    /// set to 0.
    /// </summary>
    private void ReadConfig()
    {
        string configPath = ApplicationTool.GetAppTelepromptConfigPath();
        if (configPath.IsExistsFile())
        {
            TelepromptModel jsonConfigModel = JsonConvert.DeserializeObject<TelepromptModel>(File.ReadAllText(configPath));
            Content_TB.Text = jsonConfigModel!.Content;
            Slider_Speed.Value = jsonConfigModel!.Speed;
            Slider_FontSize.Value = jsonConfigModel!.FontSize;
            ColorItems.SelectedIndex = jsonConfigModel!.Foreground;
            return;
        }
        ColorItems.SelectedIndex = 0;
    }
    #endregion

    /// <summary>
    /// Makes the given window the owner of this one.
    /// </summary>
    public void NoticeRecordWindow(Window parent)
    {
        Console.WriteLine("Owner is :" + parent?.Title);
        Owner = parent;
    }

    /// <summary>
    /// Writes the current content and settings as JSON; it runs on every text, slider and colour
    /// change after loading.
    /// </summary>
    private void SaveConfig()
    {
        var configPath = ApplicationTool.GetAppTelepromptConfigPath();
        configModel.Content = Content_TB.Text;
        configModel.Speed = Slider_Speed.Value;
        configModel.FontSize = Slider_FontSize.Value;
        configModel.Foreground = ColorItems.SelectedIndex;

        var json = JsonConvert.SerializeObject(configModel);
        
        // Any write failure is swallowed, so the window keeps working without a saved config.
        try
        {
            File.WriteAllText(configPath, json);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A step is applied only if it stays within ScrollableHeight, so scrolling halts just before
    /// the end rather than clamping to it.
    /// </summary>
    private void SmoothScroll(object sender, EventArgs e)
    {
        if (ContentScrollViewer == null)
        {
            return;
        }
        var offset = ContentScrollViewer.VerticalOffset + _offsetDelta;
        if (offset <= ContentScrollViewer.ScrollableHeight)
        {
            ContentScrollViewer.ScrollToVerticalOffset(offset);
        }
    }

    #region playPause handle

    /// <summary>
    /// Switches to playback: locks the text, starts the timer, closes settings and hides the editor
    /// bar.
    /// </summary>
    private void PlayPauseBtn_Checked(object sender, RoutedEventArgs e)
    {
        isPlaying = true;
        PlayPauseBtn.ToolTip = ResourceManager.GetResourceValue("SpeechNote_Paus");

        _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Play", $"Status:{(_isRecording ? "Rec" : "Else")}" + ";" + $"Text:{Content_TB.Text.Length}");


        if (ContentScrollViewer == null)
        {
            return;
        }

        // When TouchEnd is set, playback restarts from the top.
        if (TouchEnd)
        {
            ContentScrollViewer.ScrollToTop();
        }

        TouchEnd = false;
        VisualLine_Panel.Visibility = Visibility.Visible;
        Mask_Rect.Visibility = Visibility.Visible;
        Content_TB.IsReadOnly = true;
        _smoothScrollTimer.Start();
        SettingHidden();
        Editor_Grid.Visibility = Visibility.Collapsed;

        PreBorder.Visibility = Visibility.Visible;
        SuffixBorder.Visibility = Visibility.Visible;
        // Trailing space of ActualHeight - 212, for example 388 for a 600-pixel-high window, lets
        // the last lines scroll further up.
        SuffixBorder.Height = ActualHeight-500 + 288;
        ContentScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
    }


    /// <summary>
    /// Switches back to editing; the text stays read-only if recording is in progress.
    /// </summary>
    private void PlayPauseBtn_Unchecked(object sender, RoutedEventArgs e)
    {
        PlayPauseBtn.ToolTip = ResourceManager.GetResourceValue("SpeechNote_Play");
        isPlaying = false;

        _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Pause", "");

        if (ContentScrollViewer == null)
        {
            return;
        }
        _smoothScrollTimer.Stop();
        VisualLine_Panel.Visibility = Visibility.Hidden;
        Mask_Rect.Visibility = Visibility.Hidden;
        if (!_isRecording)
        {
            Content_TB.IsReadOnly = false;
        }
        else
        {
            Content_TB.IsReadOnly = true;
        }
        Editor_Grid.Visibility = Visibility.Visible;

        PreBorder.Visibility = Visibility.Collapsed;
        SuffixBorder.Height = 62;
        ContentScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
    }
    #endregion

    #region SettingBtn

    private void Slider_Speed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The value is truncated before scaling, for example 4.7 becomes 4, giving 80 px/s and
        // 1.28 px per tick.
        _scrollSpeedPerSecond = (int)e.NewValue * 20;

        // 计算每帧的偏移量，这里使用16ms作为时间间隔，与DispatcherTimer的Interval保持一致
        const double timeDelta = 16 / 1000.0; // 16ms转换为秒
        _offsetDelta = _scrollSpeedPerSecond * timeDelta;
        // Speed is recomputed even during loading, but saved only afterwards.
        if (_isLoaded)
        {
            SaveConfig();
        }
    }

    /// <summary>
    /// Closes settings and restores defaults; each assignment raises its change handler, which
    /// saves the new values.
    /// </summary>
    private void ResetSetting_Click(object sender, RoutedEventArgs e)
    {
        _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Reset", $"");

        Speed_TG.IsChecked = false;
        FontColor_TG.IsChecked = false;
        FontSize_TG.IsChecked = false;
        CleanSecond();

        Slider_FontSize.Value = 1;
        Slider_Speed.Value = 4;
        ColorItems.SelectedIndex = 0;
    }

    #endregion

    /// <summary>
    /// Losing focus closes any open setting panel.
    /// </summary>
    private void CustomWindow_Deactivated(object sender, EventArgs e)
    {
        Speed_TG.IsChecked = false;
        FontColor_TG.IsChecked = false;
        FontSize_TG.IsChecked = false;
        CleanSecond();
    }

    /// <summary>
    /// Recomputes the playback padding from the new height, the same formula as on play, and
    /// realigns the pop-out panel.
    /// </summary>
    private void CustomWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (isPlaying)
        {
            SuffixBorder.Height = e.NewSize.Height-500 + 288;
        }
        else
        {
            SuffixBorder.Height = 62;
        }
        AlignHelper.UpdateAlign(SecondBd);
    }

    /// <summary>
    /// Keeps the pop-out aligned with its toggle when its own width changes.
    /// </summary>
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
    /// Saves first, then reports the newly selected item and returns focus to the text.
    /// </summary>
    private void ColorItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_isLoaded)
        {
            SaveConfig();
        }

        _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Color", $"Style:{e.AddedItems[0]}", false, "");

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
    /// While playing, the scrollbar shows only while the mouse is over the text area; in edit mode
    /// it is automatic.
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
    /// Locks editing during recording and turns off tooltips on the setting controls.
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
        // Editing is re-enabled only if playback is paused; a null IsChecked also leaves it
        // read-only.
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

        // A triple click selects the whole line under the caret; marking it handled stops the text
        // box's own handling of the click.
        if (e.ClickCount == 3)
        {
            if (sender is TextBox textBox)
            {
                textBox.Focus();
                var caretIndex = textBox.CaretIndex;
                var lineIndex = textBox.GetLineIndexFromCharacterIndex(caretIndex);
                var lineStartIndex = textBox.GetCharacterIndexFromLineIndex(lineIndex);
                var lineContent = textBox.GetLineText(lineIndex);


                // The length comes from GetLineText, so the selection spans that line's text as
                // the text box reports it.
                textBox.Select(lineStartIndex, lineContent.Length);

                e.Handled = true;
            }
        }
        else if (e.ClickCount == 1)
        {
            // During playback a single click brings back the editor bar.
            if (isPlaying)
            {
                Editor_Grid.Visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Leaving the text during playback hides the editor bar and settings again.
    /// </summary>
    private void Content_TB_MouseLeave(object sender, MouseEventArgs e)
    {
        if (isPlaying)
        {
            Editor_Grid.Visibility = Visibility.Collapsed;
            SettingHidden();
        }
    }

    /// <summary>
    /// Same reset of toggles and panel as the Deactivated handler, used when entering playback.
    /// </summary>
    private void SettingHidden()
    {
        Speed_TG.IsChecked = false;
        FontColor_TG.IsChecked = false;
        FontSize_TG.IsChecked = false;
        CleanSecond();
    }

    /// <summary>
    /// Tracks the close after the base class has handled the event.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        _gA4.Tracing("Teleprompter", "Teleprompter_Pop_Close", "");
    }

    /// <summary>
    /// Keeps the end of the content in view while typing or moving the caret on the last line.
    /// </summary>
    private void Content_TB_SelectionChanged(object sender, RoutedEventArgs e)
    {
        //check caret position

        if(CheckIfCaretOnLastLine(Content_TB))
        {
            ContentScrollViewer.ScrollToBottom();
        }
    }

    private bool CheckIfCaretOnLastLine(TextBox textBox)
    {
        // An empty line count is treated as not on the last line.
        if (textBox.LineCount == 0)
        {
            return false;
        }
        var caretIndex = textBox.CaretIndex;
        var lineIndex = textBox.GetLineIndexFromCharacterIndex(caretIndex);
        var lastLineIndex = textBox.LineCount - 1;
        if (lineIndex == lastLineIndex)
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

    /// <summary>
    /// Dragging with the left button anywhere on the text border moves the window.
    /// </summary>
    private void TextContentBorder_MouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            this.DragMove();
        }
    }
}
