/*
 * Identifiers for dialog windows, numbered implicitly from 0 in declaration order, so
 * ConfirmWindow is 0 and inserting a member mid-list renumbers every one after it.
 */
namespace Project.Structure.SEnum
{
    public enum DialogWindowName
    {
        ConfirmWindow,
        About,
        CheckUpdate,
        InstallUpdate,
        SwitchLanguage,
        FeedBack,
        AreaSelect,
        CameraWindow,
        SetSaveFilePath,
        CaptureRectWindow,
        RecordToolWindow,
        FunctionSettingWindow,
        CountDown,
        AudioRecordWindow,
        CameraBeautyWindow,
        DemonstrateWindow,
        RecordLibrary,//录制库
        RecordingBorderWindow,
        CameraWindow_S,
        SnapshotWindow,
        WaitUploading,
        AudioSetting,
        LimitedWindow,//限制弹窗
        Questionnaire,//问卷
        ShareWindow,//云分享
        CancelShare,
        VideoDescriptionWindow,
        SurveyWindow//设备反馈用户问卷
    }
}
