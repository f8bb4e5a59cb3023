namespace Utilities.Config
{
    /// <summary>
    /// Root keys of the config file; ConfigTool stores each value under the member's name.
    /// </summary>
    public enum CRootKey
    {
        NONE,
        appConfig, AppInfo, Assistant, BaseSetting, BeginneGuide, CameraBeauty, Canvas, CAppConfig, Capture,
        CGuideLogistics, CheckUpdate, CheckUpdateConfig, CHistoryRecords, Config, ConfigInfo, Configuration,
        CoreConfig, CRecordConfig, DeviceIdentify, DeviceSetting, ExportBasicSetting, FirstBuiltDate,
        FirstOpenDate, GlobalData, GoodFeatureWindows, HasUpdateDB, IsFirstChooseMicphone, IsFirstOpen,
        IsFirstOpenVideoLib, isHideSuggest, MainView, NoMoreTipHighGPU, NoMoreTipMultiLayout, OneTimeItem,
        Promote, RecoderSetting, Recording, Resolution, Setting, Settings, StartupLocation, StatisticKey,
        Subtitle, SystemParam, UserIdentifier, UserInfo, UserInviteActivityKey, UserSetting, UserSugguestKey,
        Version, WaterMark, WindowStatus,
    }

    /// <summary>
    /// Keys of the second level of the config file, stored under the member's name.
    /// </summary>
    public enum CSecondNodeKey
    {
        NONE,
        AEIconChange, AIPortrait, AllaZoProjectCacheFolder, AnnoationGuideShow, App_CurrentFolder,
        AppInfo_BGInstallState, AppInfo_Language, AREffect, AutoPlay, AutoStartup, AvatarPath, BackGround,
        BackgroundGuideShow, Backgrounds_Version, BeautifyMask, BGM_Version, Build, CameraAdjust,
        CameraGuideShow, CameraId, CancelClickNewMarkLast, CarmaState, Check3sNoClick,
        CheckUpdateIsSkipThisTimeUpdate, CheckUpdateLastVersion, ClipGuideShow, Color, ColorEnabled,
        CoreConfig_UMSUserInfo_Email, CoreConfig_UMSUserInfo_Password, CountDownEnable, CountDownType,
        Culture, DefaultEditingPresetPath, DefaultHeight, DefaultTemplatePath, DefaultWidth, DemoBoxSelection,
        Device_Version, DeviceModeEnabled, enable_auto_zoom, enable_keyboard_zooming, EnableInputZoom,
        ExitDemo, Export_Format, Export_FPS_F30, Export_Gif_FPS, Export_Gif_Quality, Export_Gif_Resolution,
        Export_Quality_Medium, Export_Resolution_P1080, ExportFileSaveDic, ExportSavePath, ExportTimeSpan,
        FilterEnum, FirstUseTheSofware, FitGuideShow, FlipAME, FlipHorizontal, FlipVertical, FontFamily,
        FontVersion, Format, FPS, FrameMode, GoodFeatureWindow, IfAllazoCompletedFirstRecording,
        IfAllazoFirstFinishedRecord, IfAllazoRecordCount, Image, InviteLoginPromoteShow, IsAllazoFirstUse,
        IsAutoPlay, IsAutoStartup, IsAutoZoom, IsEnableGpuAcceleration, IsEnableInputZoom, IsEnableTypingZoom,
        IsExported, IsExportedGotd202608, isGuideCompleted, isGuideSkipped, IsHideDesktop,
        IsHideTaskbar, IsHideTaskBar, IsNeedShowNewUserGuide, IsNotAccepetUpdate, IsOpenZoom, IsOrinalRatio,
        IsShow3dFunctionPointNew, IsShowBeInvitedPop, IsShowFunction3DEdit, IsShowFunction3DEditPoint,
        IsShowFunction3DMainPoint, isShowGuide, isShowGuide_1, isShowGuide_2, isShowGuide_3, isShowGuide_4,
        isShowGuide_5, IsShowNewUserGuide, IsShowRecoredTipWindow, IsShowStep1, IsShowStep2, IsShowStep3,
        IsShowStep4, IsShowStep5, IsShowStep_Export, IsShowStep_Zoom, IsShowUserCredit, IsShowUserCreditTip,
        IsSkip, Language, LastCustomRecordRect, LastShowedQuestionId, LastShowedQuestionIdEditor,
        LayerGuideShow, Log, Loginpage_open, Mac26CursorNew, MicphoneId, MicSecondState, MiscrophoneId,
        MosaicGuideShow, MouseColorTransform, MouseGuideShow, MouseOpacity, MouseShadow,
        Newuser_first_click_export, Newuser_first_click_rec, Newuser_first_click_sign,
        Newuser_first_comfirm_export, Newuser_first_enter_editor, Newuser_first_sign_scuess,
        Newuser_first_stop_rec, NoCameraMicphoneTip, NoCameraTip, NoMicphoneTip, NoRecordEndTip,
        NotAccepetUpdateVersion, NoviceGuides, Onboarding, Opcity, proheight, prowidth, Quality,
        RecodingQualitySetting, RecordCountdown, RecorderCountdownSetting, RecorderMaskShown,
        RecordFileSaveDic, RecordLevel, RecordSavePath, RecordZoom, RemindMemory, ReservedDisplayTime,
        ResolutionType, RetainAnnotations, Round, SaveCamera, SaveMicroPhone, SavePath, SavePosition,
        SaveResolution, SaveScreenArea, Select, SelectedCountdown, SelectedRecoding, SelectedZoom, SelectMode,
        ShapeToSquare, ShareGuideShow, ShowGotdIntegralTip, ShowGotdTip, ShowGotdTipFree, ShowGotdTipVip,
        ShowInvitedTip, ShowRecordBarSettingPointRevision, ShowRecordSettingPointRevision, SingleAME,
        SpotGuideShow, SubtitleModelDic, Template, TemplateModelPath, Text, ToolbarAutoCollapse, TxtFlipAME,
        UnreadCloud, UnreadFailed, UnreadLocal, UserAvarUrlPath, UserImgFilePath, UserInviteActivityKey,
        VirtualBackground, WaterHeight, WaterimgLeft, WaterimgTop, WaterLeft, WaterMarkEnabled,
        WatermarkFunction, WaterTop, WaterType, WaterWidth, WelComeWindow2, WindowStatus_OnboardingWindow,
        WorkPlace,
    }

    /// <summary>
    /// Keys of the invite config file.
    /// </summary>
    public enum InviteRootKey
    {
        IsFirstOpen,
        ActivityKey,
    }

    /// <summary>
    /// The client's names for keys the recorder writes: the folder of the recording in progress is
    /// the project cache folder saved under the base settings when a recording starts.
    /// </summary>
    public enum ClientCRootKey
    {
        StartRecordPath = CRootKey.BaseSetting,
    }

    public enum ClientCSecondNodeKey
    {
        StartRecordPath = CSecondNodeKey.AllaZoProjectCacheFolder,
    }
}
