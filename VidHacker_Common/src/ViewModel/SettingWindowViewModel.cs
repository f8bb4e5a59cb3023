/*
 * Backs the settings window. The constructor reads each option from ConfigTool into backing
 * fields, replaces stored folders that do not exist with defaults, builds a clickable
 * graphics-card hint, and fills the quality, countdown and zoom lists from their enums, selecting
 * the stored entries. Because loading writes fields rather than properties, no change callback
 * runs during start-up; after that, each bound setter's callback saves the change. Folder
 * selection goes through CommandSelectPath, which checks the drive and write access before saving
 * either folder.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using Project.Structure.SModel;
using Resource;
using Resource.Utilities;
using Utilities;
using Utilities.FileOperation;
using Utilities.TWeb;
using VidHacker_Common.Model;
using Utilities.Config;
using Utilities.Extensions;
using Window = System.Windows.Window;
using static Utilities.Config.ConfigTool;
using Prism.Commands;
using System;
using Utilities.UI;
using Utilities.UI.UI;
using Utilities.Win32;
using System.Windows.Controls;
using System.Diagnostics;

namespace VidHacker_Common.ViewModel;

/// <summary>
/// View model for the settings window. Every setter that goes through SetProperty with a callback
/// writes the new value to the configuration (the recorder's own values, such as the countdown,
/// zoom, taskbar and save folder, under its BaseSetting node) and sends a tracing event. The
/// callback runs only when the value actually changes.
/// </summary>
class SettingWindowViewModel : ModuleBase
{

    #region 自动启动

    /// <summary>
    /// Loaded in the constructor and changed only through IsCheckAutoStartup, so its callback keeps
    /// the stored value and the system autostart registration in step.
    /// </summary>
    private bool _IsCheckAutoStartup;

    public bool IsCheckAutoStartup
    {
        get => _IsCheckAutoStartup;
        set => SetProperty(ref _IsCheckAutoStartup, value, AutoStartupChangeEvent);
    }

    /// <summary>
    /// Runs after SetProperty has stored the new value, so IsCheckAutoStartup already reads the new
    /// state. The value is traced, saved, and then applied through AutoStartupTool.
    /// </summary>
    private void AutoStartupChangeEvent()
    {
        _gA4.Tracing("Setting", "Setting_Auto_Start",
            "Switch:{0}".FormatEx(IsCheckAutoStartup ? "Open" : "Close"));

        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.AutoStartup, IsCheckAutoStartup);

        AutoStartupTool.SetMeAutoStart(IsCheckAutoStartup);
    }

    #endregion

    #region 是否自动播放视频

    private bool _isCheckAutoPlay;

    public bool IsCheckAutoPlay
    {
        get => _isCheckAutoPlay;
        set => SetProperty(ref _isCheckAutoPlay, value, AutoPlayEvent);
    }

    private void AutoPlayEvent()
    {
        _gA4.Tracing("Setting", "Setting_Video_Play",
            "Switch:{0}".FormatEx(_isCheckAutoPlay ? "Open" : "Close"));

        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.AutoPlay, _isCheckAutoPlay);
    }

    #endregion

    #region  存储路径

    private string _recordSavePath;

    /// <summary>
    /// There is no change callback here, so setting this only updates the binding.
    /// OnCommonSelectPath and the constructor write the config before they assign it.
    /// </summary>
    public string RecordSavePath
    {
        get => _recordSavePath;
        set => SetProperty(ref _recordSavePath, value);
    }

    private string _exportSavePath;

    /// <summary>
    /// Like RecordSavePath, this saves nothing itself; callers write ExportSavePath to the
    /// UserSetting node separately.
    /// </summary>
    public string ExportSavePath
    {
        get => _exportSavePath;
        set => SetProperty(ref _exportSavePath, value);
    }

    #endregion

    #region 是否隐藏桌面

    private bool _isHideDesktop;

    public bool IsHideDesktop
    {
        get => _isHideDesktop;
        set => SetProperty(ref _isHideDesktop, value, HideDesktopChangeEvent);
    }

    /// <summary>
    /// Unlike the taskbar option, this switch is stored under the UserSetting node.
    /// </summary>
    private void HideDesktopChangeEvent()
    {
        _gA4.Tracing("Setting", "Setting_Rec_Icon",
            "Switch:{0}".FormatEx(IsHideDesktop ? "Open" : "Close"));

        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.IsHideDesktop, IsHideDesktop);
    }

    #endregion

    #region 是否启动"自动打字放大"

    private bool _isEnableTypingZoom;

    public bool IsEnableTypingZoom
    {
        get => _isEnableTypingZoom;
        set => SetProperty(ref _isEnableTypingZoom, value, EnableTypingZoomChangeEvent);
    }

    private void EnableTypingZoomChangeEvent()
    {
        string switchStr = IsEnableTypingZoom ? "Open" : "Close";

        // Unlike the other switches, this log also carries the source, giving for example
        // "Switch:Open;Way:Setting;".
        string strLog = string.Format("Switch:{0};Way:{1};" , switchStr , "Setting");
   
        _gA4.Tracing("Setting" , "Setting_Typing_Zoom", strLog);

        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom,
            IsEnableTypingZoom);
    }

    #endregion

    #region 是否开启录制自动放大功能

    private bool _isAutoZoom;

    public bool IsAutoZoom
    {
        get => _isAutoZoom;
        set => SetProperty(ref _isAutoZoom, value, AutoZoomChangeEvent);
    }

    private void AutoZoomChangeEvent()
    {
        _gA4.Tracing("Setting", "Setting_Rec_Zoom",
            "Switch:{0}".FormatEx(IsAutoZoom ? "Open" : "Close"));

        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.IsAutoZoom, IsAutoZoom);
    }

    #endregion

    private bool _isHideTaskbar;

    public bool IsHideTaskbar
    {
        get => _isHideTaskbar;
        set => SetProperty(ref _isHideTaskbar, value, HideTaskbarChangeEvent);
    }

    private void HideTaskbarChangeEvent()
    {
        _gA4.Tracing("Setting", "Setting_Rec_Taskbar",
            "Switch:{0}".FormatEx(IsHideTaskbar ? "Open" : "Close"));

        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsHideTaskBar, IsHideTaskbar);
    }

    private bool _isEnableGpuAcceleration;

    public bool IsEnableGpuAcceleration
    {
        get => _isEnableGpuAcceleration;
        set => SetProperty(ref _isEnableGpuAcceleration, value, GpuAccelerationChangeEvent);
    }


    /// <summary>
    /// Holds the clickable text block that the constructor builds from resource strings. Clicking
    /// it runs OnCommandGraphicsCard.
    /// </summary>
    public object? GraphicsCardContent
    {
        get => graphicsCardContent;
        set => SetProperty(ref graphicsCardContent, value);
    }


    private void GpuAccelerationChangeEvent()
    {
        _gA4.Tracing("Setting", "Setting_GPU",
            "Switch:{0}".FormatEx(IsEnableGpuAcceleration ? "Open" : "Close"));

        // Tip_Visibility is set to Hidden first so that the Visible assignment is always a real
        // change. SetProperty then raises the notification, and the tip reappears even if an
        // earlier toggle left it visible.
        Tip_Content = ResourceManager.GetResourceValue("Setting_Record_GPU_Acceleration_Tip");
        Tip_Visibility = Visibility.Hidden;
        Tip_Visibility = Visibility.Visible;
        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.IsEnableGpuAcceleration,
            IsEnableGpuAcceleration);
    }

    /// <summary>
    /// Starts hidden; in this class, only GpuAccelerationChangeEvent shows it.
    /// </summary>
    private Visibility _tip_Visibility = Visibility.Hidden;

    public Visibility Tip_Visibility
    {
        get => _tip_Visibility;
        set => SetProperty(ref _tip_Visibility, value);
    }

    private string _tip_Content;

    public string Tip_Content
    {
        get => _tip_Content;
        set => SetProperty(ref _tip_Content, value);
    }

    #region 录像质量下拉框

    /// <summary>
    /// Set by InitDropDown through the field, so loading the saved quality does not run
    /// OnRecodingChange.
    /// </summary>
    private RecodingQualityModel _selectedRecoding;

    public RecodingQualityModel SelectedRecoding
    {
        get => _selectedRecoding;
        set => SetProperty(ref _selectedRecoding, value, OnRecodingChange);
    }

    private ObservableCollection<RecodingQualityModel> _recodingQuality = new();

    public ObservableCollection<RecodingQualityModel> RecodingQualityList
    {
        get => _recodingQuality;
        set => SetProperty(ref _recodingQuality, value);
    }

    private void OnRecodingChange()
    {
        // A cleared selection (null) stores and traces nothing.
        if (SelectedRecoding != null)
        {
            // Stored as the enum's numeric value widened to long, which InitDropDown reads back
            // with GetValueOfNode<long>.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.SelectedRecoding,
                (long)(int)SelectedRecoding.Quality);

            // The traced number is one more than the enum value, so a stored 0 is reported as
            // "Switch:1".
            _gA4.Tracing("Setting", "Setting_Record_Quality",
                "Switch:{0}".FormatEx((int)SelectedRecoding.Quality + 1));
        }
    }

    #endregion

    #region 倒计时下拉框

    private CountdownModel _selectedCountdown;

    public CountdownModel SelectedCountdown
    {
        get => _selectedCountdown;
        set => SetProperty(ref _selectedCountdown, value, CountdownChange);
    }

    private ObservableCollection<CountdownModel> _countdownList = new();

    public ObservableCollection<CountdownModel> CountdownList
    {
        get => _countdownList;
        set => SetProperty(ref _countdownList, value);
    }

    #endregion

    #region 放大倍率下拉框

    private ZoomModel _selectedZoom;

    public ZoomModel SelectedZoom
    {
        get => _selectedZoom;
        set => SetProperty(ref _selectedZoom, value, ZoomChange);
    }

    private void ZoomChange()
    {
        if (SelectedZoom != null)
        {
            // Saved under the IsOpenZoom key as the numeric enum value. Unlike the other
            // drop-downs, no tracing event is sent.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom,
                (long)(int)SelectedZoom.Zoom);
        }
    }

    private ObservableCollection<ZoomModel> _zoomList = new();

    public ObservableCollection<ZoomModel> ZoomList
    {
        get => _zoomList;
        set => SetProperty(ref _zoomList, value);
    }

    #endregion

    /// <summary>
    /// Saves the numeric countdown enum, then traces the number of seconds it stands for.
    /// </summary>
    private void CountdownChange()
    {
        if (SelectedCountdown != null)
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.CountDownType,
                (long)(int)SelectedCountdown.Countdown);

            // Only Three and Five map to seconds; any other member is traced as 0. For example,
            // Three gives "Switch:3".
            int countdownValue = 0;
            if (SelectedCountdown.Countdown == EnumCountdown.Three)
            {
                countdownValue = 3;
            }

            if (SelectedCountdown.Countdown == EnumCountdown.Five)
            {
                countdownValue = 5;
            }

            _gA4.Tracing("Setting", "Setting_Record_CountDown",
                "Switch:{0}".FormatEx(countdownValue));
        }
    }

    /// <summary>
    /// Builds one model per enum name, in Enum.GetNames order. It then selects the stored entries
    /// by assigning backing fields, so no callback saves or traces values during load.
    /// </summary>
    private void InitDropDown()
    {
        // init recodingQualityModel
        string[] recodingNames = Enum.GetNames(typeof(EnumRecodingQuality));
        for (int i = 0; i < recodingNames.Length; i++)
        {
            // Each name is parsed back to its member, so if two names share a value, each still
            // gets its own model.
            EnumRecodingQuality recodingQuality =
                (EnumRecodingQuality)Enum.Parse(typeof(EnumRecodingQuality), recodingNames[i].ToString());
            _recodingQuality.Add(new RecodingQualityModel(recodingQuality));
        }

        // init countdown
        string[] countdownNames = Enum.GetNames(typeof(EnumCountdown));
        for (int i = 0; i < countdownNames.Length; i++)
        {
            EnumCountdown countdown = (EnumCountdown)Enum.Parse(typeof(EnumCountdown), countdownNames[i].ToString());
            _countdownList.Add(new CountdownModel(countdown));
        }

        // init zoom
        string[] zoomNames = Enum.GetNames(typeof(EnumZoom));
        for (int i = 0; i < zoomNames.Length; i++)
        {
            EnumZoom zoom =
                (EnumZoom)Enum.Parse(typeof(EnumZoom), zoomNames[i].ToString());
            _zoomList.Add(new ZoomModel(zoom));
        }


        // The stored long is cast to int and compared with each item's enum value. A value that
        // matches no item falls back to the first entry, so a stale setting selects index 0.
        int levelSetting = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.UserSetting, CSecondNodeKey.SelectedRecoding);
        _selectedRecoding = _recodingQuality?.FirstOrDefault(j => (int)j.Quality == levelSetting);
        if (_selectedRecoding == null && _recodingQuality.Any())
        {
            _selectedRecoding = _recodingQuality[0];
        }

        int countSetting = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType);
        _selectedCountdown = _countdownList.FirstOrDefault(j => (int)j.Countdown == countSetting);
        if (_selectedCountdown == null && _countdownList.Any())
        {
            _selectedCountdown = _countdownList[0];
        }

        int zoomSetting = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom);
        _selectedZoom = _zoomList?.FirstOrDefault(j => (int)j.Zoom == zoomSetting);
        if (_selectedZoom == null && _zoomList.Any())
        {
            _selectedZoom = _zoomList[0];
        }
    }

    /// <summary>
    /// Order: read all settings, repair the folder paths, create the command and the graphics hint,
    /// then fill the drop-downs.
    /// </summary>
    public SettingWindowViewModel()
    {
        // Assigning fields rather than properties keeps the change callbacks from tracing and
        // re-saving values that were just loaded.
        _IsCheckAutoStartup =
            ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.AutoStartup);

        _isCheckAutoPlay = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.AutoPlay);

        _isAutoZoom = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.IsAutoZoom);

        _isHideDesktop =
            ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.IsHideDesktop);

        _isEnableTypingZoom =
            ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom);

        _isHideTaskbar =
            ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.IsHideTaskBar);

        _isEnableGpuAcceleration =
            ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting,
                CSecondNodeKey.IsEnableGpuAcceleration);


        _recordSavePath =
            ConfigTool.Instance.GetValueOfNode<string>(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace);

        _exportSavePath =
            ConfigTool.Instance.GetValueOfNode<string>(CRootKey.UserSetting, CSecondNodeKey.ExportSavePath);

        // If the saved project folder fails IsExistsFolder, it is replaced by a subfolder of the
        // path from GetMaximumDiskSpaceBackupPath. The new path is written back to BaseSetting and
        // announced to the view.
        if (!_recordSavePath.IsExistsFolder())
        {
            _recordSavePath = Path.Combine(
                DirectoryTool.GetMaximumDiskSpaceBackupPath("AllaZo"),
                "AllaZo Projects");

            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace,
            _recordSavePath);
            RaisePropertyChanged(nameof(RecordSavePath));
        }

        // Same repair for the export folder, using its own subfolder and the UserSetting node.
        if (!_exportSavePath.IsExistsFolder())
        {
            _exportSavePath = Path.Combine(
                DirectoryTool.GetMaximumDiskSpaceBackupPath("AllaZo"),
                "Video");

            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.ExportSavePath,
             _exportSavePath);
            RaisePropertyChanged(nameof(ExportSavePath));
        }

        // The command parameter chooses which folder changes: "export" or "record".
        CommandSelectPath = new RelayCommand<string>(OnCommonSelectPath);

        var contentGraphic = GetResourceStringValue("Setting_Record_Graphics");
        var brush = GetResourceBrushValue("Brush_9");
        var urlKey = GetResourceStringValue("Setting_Record_Graphics_Link");
        GraphicsCardContent = UITool.CreateClickTextBlock(contentGraphic, brush, "{0}",
              urlKey, new DelegateCommand(OnCommandGraphicsCard), new Thickness(0), "StyleFontButton");

        InitDropDown();

    }

    /// <summary>
    /// Opens the page whose address comes from the "URL_GpuSwitch_Guide" resource string.
    /// </summary>
    private void OnCommandGraphicsCard()
    {
        WebTool.OpenWebPage(ResourceManager.GetResourceValue("URL_GpuSwitch_Guide"));
    }

    private object? graphicsCardContent;

    public ICommand CommandSelectPath { get; }
    /// <summary>
    /// Flow: trace which button was used, ask for a folder, drop empty or missing choices, handle
    /// removable drives, then save only if the folder is writable.
    /// </summary>
    private void OnCommonSelectPath(object obj)
    {
        if (obj.ToString() == "export")
        {
            _gA4.Tracing("Setting", "Setting_Export_Location");
        }
        else if (obj.ToString() == "record")
        {
            _gA4.Tracing("Setting", "Setting_Save_Location");
        }


        var path = DirectoryTool.OpenSelectFolderDialog(ExportSavePath);

        // A cancelled dialog returns an empty path, and a folder that no longer exists is also
        // dropped; both return without saving.
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
        {
            return;
        }

        // If the chosen folder is on a removable drive, an error dialog is shown and
        // ExportSavePath is reset to its default, in both the property and the config.
        if (!CheckDriveInfoIsEnable(path))
        {
            OpenConfirm("", GetResourceStringValue("Edit_Error_IO_PathTip"),
                 Project.Structure.SEnum.DialogWindowButtonType.OK, "", "", null, false, false,
                null, topMost: true, titleFlags: Project.Structure.SEnum.DialogTitleFlags.CheckOpenFileLocation);
            ExportSavePath = Path.Combine(
                DirectoryTool.GetMaximumDiskSpaceBackupPath("AllaZo"),
                "Video");
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.ExportSavePath,
           ExportSavePath);
            return;
        }


        // The config is written before the property because the property setter saves nothing.
        if (DirectoryTool.CheckFolderWrite(path))
        {
            // A parameter other than these two strings passes every check but changes nothing.
            if (obj.ToString() == "export")
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.ExportSavePath, path);

                ExportSavePath = path;
            }
            else if (obj.ToString() == "record")
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace, path);

                RecordSavePath = path;
            }
        }
        else
        {
            // The folder exists but cannot be written, so only a message is shown and no setting
            // changes.
            OpenConfirm("", GetResourceStringValue("Export_Path_No_Permission_Tip"),
                 Project.Structure.SEnum.DialogWindowButtonType.OK, "", "", null, false, false,
                null, topMost: true, titleFlags: Project.Structure.SEnum.DialogTitleFlags.CheckOpenFileLocation);
        }
    }


    /// <summary>
    /// Returns false for a path that is not an existing folder and true for any fixed,
    /// non-removable drive.
    /// </summary>
    private bool CheckDriveInfoIsEnable(string path)
    {
        bool isEnable = true;
        try
        {
            if (!path.IsExistsFolder())
            {
                return false;
            }
            // DriveInfo receives the folder path itself. Any exception here is logged, and
            // isEnable stays true, so the folder is accepted.
            var driveInfo = new DriveInfo(path);
            isEnable = driveInfo.DriveType != DriveType.Removable;

        }
        catch (Exception ex)
        {
            Trace.TraceWarning("=====CheckDriveInfoIsEnable=====:" + ex.Message);
        }

        return isEnable;
    }
}
