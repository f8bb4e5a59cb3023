/*
 * Keys for the parameters passed with dialog windows, numbered implicitly from 0 in declaration
 * order.
 */
namespace Project.Structure.SEnum
{
    public enum DialogWindowParameter
    {
        CW_Title,
        CW_Descrption,
        CW_IsWarringImage,
        CW_ButtonType,
        CW_YesButtonContent,
        CW_NoButtonContent,
        CW_CheckeBoxTip,
        CW_MailICon,

        /// <summary>
        /// Blank lines don't break the numbering: DW_ResultParameter follows CW_MailICon and is 8.
        /// </summary>
        DW_ResultParameter,
        DW_GUID,

        CheckUpdate_UpdateInfo,
        Camera,
        RemoteManager,
        CW_WindowCallback,
        CW_StartupRect,
        CW_RectChangedArgs,
        CW_AllScreens,
        CW_ShowWindows,
        CW_Micphone,
        CW_WidnowOnly,
        CW_CameraHwnd,
        CW_CurrenRect,
        CW_DemoBounds,
        CW_DrawCanvas,
        CW_DrawToolbar,
        CW_ScreenArea,
        Update_MustUpdate,
        CameraBeauty_CameraOnly,
        CW_ConfirmCheckType,
        RecordingBroder_HWND,
        RecordingBroder_Title,
        CW_EnableHwaccel,
        CW_RecordWindow,
        CW_DpiInfo,
        CW_ScreenMedia,
        CW_FullScreenLeftTopPos,
        ConfirmWindowLocationMode,
        ConfirmWindowRect,
        CW_WebCardID,
        CW_AudioDevices,
        CW_RecDurLimit,
        CW_UserPlan,

        /// <summary>
        /// Numbering carries on after CW_UserPlan here, so inserting a member anywhere shifts every
        /// value after it.
        /// </summary>
        LimitType, // 弹窗限制类型
        CW_IsCoCreator,
        QuestionaireType, // 问卷类型
        IsExistCamera, // 当前录制过程存在摄像头录制
        MedieInfo,
        DrawEnable
    }
}
