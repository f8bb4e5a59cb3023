using System;

namespace Project.Structure.SEnum
{
    /// <summary>
    /// 埋点来源类型
    /// </summary>
    public static class TracingNamesForGA4
    {
        /// <summary>
        /// 窗口悬浮条幅
        /// </summary>
        public const string Banner = "Banner";
        /// <summary>
        /// 商店
        /// </summary>
        public const string Store = "Store";
        /// <summary>
        /// 收银台
        /// </summary>
        public const string Checkout = "Checkout";
        /// <summary>
        /// 促销页面
        /// </summary>
        public const string Promotion_Event = "Promotion_Event";
        /// <summary>
        /// 创作视频
        /// </summary>
        public const string Create_Video = "Create_Video";
        /// <summary>
        /// 编辑视频
        /// </summary>
        public const string Edit_Video = "Edit_Video";
        /// <summary>
        /// 导出视频
        /// </summary>
        public const string Export_video = "Export_video";
        /// <summary>
        /// 视频结果窗口
        /// </summary>
        public const string Finish_Video = "Finish_Video";
        /// <summary>
        /// 提示弹窗
        /// </summary>
        public const string Prompt = "Prompt";
        /// <summary>
        /// 文件历史
        /// </summary>
        public const string File_History = "File_History";
        /// <summary>
        /// 建议
        /// </summary>
        public const string Sugges = "Sugges";
        /// <summary>
        /// 设置
        /// </summary>
        public const string Setting = "Setting";
        /// <summary>
        /// Source name for general actions. It is paired with the AT_* action names.
        /// </summary>
        public const string Action = "Action";
        /// <summary>
        /// 更新
        /// </summary>
        public const string Update_Show = "Update_Show";
        /// <summary>
        /// 关于
        /// </summary>
        public const string About = "About";
        /// <summary>
        /// Source name for login events.
        /// </summary>
        public const string Login = "Login";
        /// <summary>
        /// Source name for sign-up events.
        /// </summary>
        public const string Sign_Up = "Sign_Up";
        /// <summary>
        /// 打开OOC
        /// </summary>
        public const string Open_Close = "Open_Close";
        /// <summary>
        /// Source name for forgot-password events.
        /// </summary>
        public const string Forgot_Password = "Forgot_Password";
        /// <summary>
        /// 文件菜单
        /// </summary>
        public const string File = "File";
        /// <summary>
        /// Source name for application-level events.
        /// </summary>
        public const string Application = "Application";
        /// <summary>
        /// 顶部菜单
        /// </summary>
        public const string Top = "Top";
        /// <summary>
        /// 录制工具交互事件
        /// </summary>
        public const string CV_REC = "CV_REC";
        /// <summary>
        /// 语音提示
        /// </summary>
        public const string Teleprompter = "Teleprompter";
        /// <summary>
        /// Go Invite New User角标入口打点
        /// </summary>
        public const string Invite_new_user = "Invite_new_user";
        /// <summary>
        /// Source name for the import-video flow. It is lowercase, like import_video_result, and is
        /// reported exactly as written.
        /// </summary>
        public const string import_video_create_project = "import_video_create_project";
        /// <summary>
        /// Source name for share events. It is paired with the SV_* action names.
        /// </summary>
        public const string Share_Video = "Share_Video";
        /// <summary>
        /// Source name for user events such as Export_Sync_Setting.
        /// </summary>
        public const string User = "User";
        /// <summary>
        /// Source name for new-user tracking.
        /// </summary>
        public const string Newuser_track = "Newuser_track";
        /// <summary>
        /// FH打开提示弹窗的顶部BannerFH_Offer埋点
        /// </summary>
        public const string Summer_Offer = "Summer_Offer";

        /// <summary>
        /// Source name for the upgrade push. The matching action names contain "2.0" with a dot,
        /// but this value uses an underscore.
        /// </summary>
        public const string Push_Upgrade2_0 = "Push_Upgrade2_0";

        /// <summary>
        /// Source name for top-up events. It is paired with Topup_AD_Show and Click_Topup_Now.
        /// </summary>
        public const string Topup = "Topup";
        /// <summary>
        /// Source name for the welcome banner.
        /// </summary>
        public const string FS_Welcome2_0 = "FS_Welcome2_0";
        /// <summary>
        /// FH打开提示弹窗的顶部BannerFH_Offer埋点
        /// </summary>
        public const string BlackFriday_Offer = "BlackFriday_Offer";
        /// <summary>
        /// FH打开提示弹窗的顶部BannerFH_Offer埋点
        /// </summary>
        public const string FS_Offer = "FS_Offer";
        /// <summary>
        /// Source name for onboarding. It is paired with Onboarding_close.
        /// </summary>
        public const string Onboarding = "Onboarding";
        /// <summary>
        /// Source name for expired-retention events.
        /// </summary>
        public const string Expired_Retention = "Expired_Retention";
        /// <summary>
        /// Source name for invite campaign events. "Compaign" matches the spelling of the action
        /// names.
        /// </summary>
        public const string Invite_Compaign = "Invite_Compaign";

    }

}
