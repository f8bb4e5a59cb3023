using System;
using System.Linq;

namespace Project.Structure.SEnum
{
    /// <summary>
    /// Track_Action操作类型
    /// </summary>
    public static class TracingActionForGA4
    {
        /// <summary>
        /// 广告点击 
        /// </summary>
        public const string AT_Tutorial_Click = "AT_Tutorial_Click";

        /// <summary>
        /// CTA购买按钮 
        /// </summary>
        public const string Click_Buy_Now = "Click_Buy_Now";

        #region Store
        /// <summary>
        /// 折扣广告曝光量	曝光折扣/Offer广告
        /// </summary>
        public const string AD_Show = "AD_Show";

        /// <summary>
        /// 	折扣广告点击量	普通购买
        /// </summary>
        public const string AD_Click_Buy = "AD_Click_Buy";

        /// <summary>
        /// Sent when an export-watermark offer is shown. The value is reported verbatim, so
        /// renaming it splits the event's history in the analytics data.
        /// </summary>
        public const string AD_Show_Export_Watermark = "AD_Show_Export_Watermark";
        #endregion

        #region Banner
        /// <summary>
        /// 广告点欢迎banner曝光
        /// </summary>
        public const string Banner_Welcome_Show = "Banner_Welcome_Show";

        /// <summary>
        /// 关闭欢迎banner广告 
        /// </summary>
        public const string Banner_Welcome_Close = "Banner_Welcome_Close";

        /// <summary>
        /// Banner exposure event with the FW prefix. It is kept apart from Banner_Welcome_Show, so
        /// the two are counted separately.
        /// </summary>
        public const string FW_Banner_Show = "FW_Banner_Show";
        #endregion

        #region Create_Video

        /// <summary>
        /// 	主录制页面展示	
        /// 来源App Launch
        /// 来源File On Load(File history菜单)
        /// 来源Store页面入口
        /// </summary>
        public const string CV_Show = "CV_Show";

        /// <summary>
        /// 录制前1s倒计时
        /// </summary>
        public const string CV_Preparation = "CV_Preparation";

        /// <summary>
        /// 未安装摄像头App	NO_CAM Only
        /// </summary>
        public const string CV_Noapp = "CV_Noapp";

        /// <summary>
        /// 设备连接失败错误码(SOFTCAM_NOT_FOUND 602/NO_SYSTEM_MEMORY 604/CREATE_FILTER_FAILED 605/INCOMPATIBLE_VIDEO_FORMAT 607/CREATE_FILTER 608/CREATE_MAKER 612/CREATE_SINK 613/CREATE_RENDER 614/DEVICE_IN_USE 616/NO_PERMISSION 617/CLASS_NOT_FOUND 618/OBJECT_NOT_CREATED 619)
        /// </summary>
        public const string CV_Device_REC = "CV_Device_REC";

        /// <summary>
        /// 权限引导弹窗曝光
        /// </summary>
        public const string CV_Device_Guide_Show = "CV_Device_Guide_Show";

        /// <summary>
        /// 系统窗口申请权限弹窗曝光
        /// </summary>
        public const string CV_Device_System_Show = "CV_Device_System_Show";

        /// <summary>
        /// 	重启电脑提示弹窗曝光
        /// </summary>
        public const string CV_Device_Reminder_Show = "CV_Device_Reminder_Show";

        /// <summary>
        /// 	通用录制类型	开始录制SOURCE_AGENT | NO_CAM
        /// </summary>
        public const string CV_REC = "CV_REC";

        /// <summary>
        /// 	录制类型2-NO_CAM	弹窗点击录制 NO_CAM
        /// </summary>
        public const string CV_REC_Pop = "CV_REC_Pop";

        /// <summary>
        /// 	Enable点击	Enable点击：展示Enable弹窗
        /// </summary>
        public const string CV_Enable = "CV_Enable";

        /// <summary>
        /// CTA按钮	倒计时
        /// </summary>
        public const string CV_Countdown = "CV_Countdown";

        /// <summary>
        /// 	暂停按钮	录制过程中窗口悬停
        /// </summary>
        public const string CV_Pause = "CV_Pause";

        /// <summary>
        /// 继续按钮	
        /// </summary>
        public const string CV_Resume = "CV_Resume";

        /// <summary>
        /// 重新录制按钮	录制过程中窗口悬停
        /// </summary>
        public const string CV_Restart = "CV_Restart";

        /// <summary>
        /// 删除按钮	
        /// </summary>
        public const string CV_Delete = "CV_Delete";

        /// <summary>
        /// 结束录制按钮	直接结束录制，未弹出结束二次确认弹窗
        /// </summary>
        public const string CV_Stop = "CV_Stop";

        /// <summary>
        /// 结束录制弹窗曝光	
        /// </summary>
        public const string CV_Stop_Pop = "CV_Stop_Pop";
        #endregion

        #region Edit_Video


        /// <summary>
        /// 场景|进入	场景：Editor Launch
        /// </summary>
        public const string EV_Display = "EV_Display";
        /// <summary>
        /// 设置|打开	Canvas Settings面板展示
        /// </summary>
        public const string EV_Canva = "EV_Canva";
        /// <summary>
        /// 设置|打开	
        /// </summary>
        public const string EV_switch_Background = "EV_switch_Background";
        /// <summary>
        /// 设置|打开	开关
        /// </summary>
        public const string EV_Background = "EV_Background";
        /// <summary>
        /// 设置|设备	
        /// </summary>
        public const string EV_Background_Device = "EV_Background_Device";
        /// <summary>
        /// 设置|下载	
        /// </summary>
        public const string EV_Background_Download = "EV_Background_Download";
        /// <summary>
        /// 设置|默认	
        /// </summary>
        public const string EV_Background_Default = "EV_Background_Default";
        /// <summary>
        /// 设置|自定义	
        /// </summary>
        public const string EV_Background_Custom = "EV_Background_Custom";
        /// <summary>
        /// 设置|上传	
        /// </summary>
        public const string EV_Background_Custom_Upload = "EV_Background_Custom_Upload";
        /// <summary>
        /// 设置|样式	
        /// </summary>
        public const string EV_Cursor_Style = "EV_Cursor_Style";
        /// <summary>
        /// 设置|效果	
        /// </summary>
        public const string EV_Cursor_Effect = "EV_Cursor_Effect";
        /// <summary>
        /// 设置|音效	
        /// </summary>
        public const string EV_Cursor_Sound = "EV_Cursor_Sound";
        /// <summary>
        /// 设置|点击	
        /// </summary>
        public const string EV_Cursor_Sound_Click = "EV_Cursor_Sound_Click";
        /// <summary>
        /// 设置|打开	开关
        /// </summary>
        public const string EV_Camera_switch = "EV_Camera_switch";
        /// <summary>
        /// 设置|布局	
        /// </summary>
        public const string EV_Camera_Layout = "EV_Camera_Layout";
        /// <summary>
        /// 设置|添加	+
        /// </summary>
        public const string EV_Camera_Add_Mulit_Layout = "EV_Camera_Add_Mulit_Layout";
        /// <summary>
        /// 设置|添加	+
        /// </summary>
        public const string EV_Camera_timeline_Add_Mulit_Layout = "EV_Camera_timeline_Add_Mulit_Layout";
        /// <summary>
        /// 设置|菜单	
        /// </summary>
        public const string EV_Camera_Mulit_Layout_Menu = "EV_Camera_Mulit_Layout_Menu";
        /// <summary>
        /// 设置|布局	
        /// </summary>
        public const string EV_Camera_Mulit_Layout = "EV_Camera_Mulit_Layout";
        /// <summary>
        /// 设置|动画	
        /// </summary>
        public const string EV_Camera_Mulit_Layout_animation = "EV_Camera_Mulit_Layout_animation";
        /// <summary>
        /// 设置|翻转	
        /// </summary>
        public const string EV_Camera_Mulit_Layout_Flip = "EV_Camera_Mulit_Layout_Flip";
        /// <summary>
        /// 设置|调整	
        /// </summary>
        public const string EV_Camera_Mulit_Layout_adjust = "EV_Camera_Mulit_Layout_adjust";
        /// <summary>
        /// 设置|点击	左键
        /// </summary>
        public const string EV_Camera_Flip_Horizontal = "EV_Camera_Flip_Horizontal";
        /// <summary>
        /// 设置|滤镜	
        /// </summary>
        public const string EV_Camera_Filter = "EV_Camera_Filter";
        /// <summary>
        /// 设置|调整图层	+
        /// </summary>
        public const string EV_Camera_Adjust_Layout_Show = "EV_Camera_Adjust_Layout_Show";
        /// <summary>
        /// 设置|调整图层	左键
        /// </summary>
        public const string EV_Camera_Adjust_Layout_Click = "EV_Camera_Adjust_Layout_Click";
        /// <summary>
        /// 设置|打开	开关
        /// </summary>
        public const string EV_Camera_Mirror = "EV_Camera_Mirror";
        /// <summary>
        /// 设置|Zoom	
        /// </summary>
        public const string EV_Camera_Zoom = "EV_Camera_Zoom";
        /// <summary>
        /// 设置|边框	
        /// </summary>
        public const string EV_Camera_Frame = "EV_Camera_Frame";
        /// <summary>
        /// 设置|上传	
        /// </summary>
        public const string EV_Watermark = "EV_Watermark";
        /// <summary>
        /// 设置|打开	开关
        /// </summary>
        public const string EV_Watermark_switch = "EV_Watermark_switch";
        /// <summary>
        /// 设置|上传	+
        /// </summary>
        public const string EV_Watermark_Upload = "EV_Watermark_Upload";
        /// <summary>
        /// 场景|打开	
        /// </summary>
        public const string EV_Crop = "EV_Crop";
        /// <summary>
        /// 场景|比例	
        /// </summary>
        public const string EV_Crop_Ratio = "EV_Crop_Ratio";
        /// <summary>
        /// 场景|点击	
        /// </summary>
        public const string EV_Clip = "EV_Clip";
        /// <summary>
        /// 标注|添加	
        /// </summary>
        public const string EV_Spotlight = "EV_Spotlight";
        /// <summary>
        /// 标注|添加	Spotlight菜单中的文字
        /// </summary>
        public const string EV_Spotlight_Add = "EV_Spotlight_Add";
        /// <summary>
        /// 标注|调整	Spotlight:监测光圈大小改变（需判断圈是否存在）
        /// </summary>
        public const string EV_Annotation_Spotlight_Adjust = "EV_Annotation_Spotlight_Adjust";
        /// <summary>
        /// 标注|调整	羽化大小
        /// </summary>
        public const string EV_Spotlight_Feather = "EV_Spotlight_Feather";
        /// <summary>
        /// 标注|撤销按钮	
        /// </summary>
        public const string EV_Undo = "EV_Undo";
        /// <summary>
        /// 标注|返回	
        /// </summary>
        public const string EV_Back = "EV_Back";
        /// <summary>
        /// 标注|删除按钮	
        /// </summary>
        public const string EV_Delete = "EV_Delete";
        /// <summary>
        /// 放大镜|添加	
        /// </summary>
        public const string EV_Zoom_Add = "EV_Zoom_Add";
        /// <summary>
        /// 播放控件|播放	
        /// </summary>
        public const string EV_Rewind = "EV_Rewind";
        /// <summary>
        /// 播放控件|快进	
        /// </summary>
        public const string EV_Fast = "EV_Fast";
        /// <summary>
        /// 播放控件|播放	
        /// </summary>
        public const string EV_Play = "EV_Play";
        /// <summary>
        /// 播放控件|暂停	
        /// </summary>
        public const string EV_Pause = "EV_Pause";
        /// <summary>
        /// 播放控件|收缩	
        /// </summary>
        public const string EV_Zoom_Out = "EV_Zoom_Out";
        /// <summary>
        /// 播放控件|放大	
        /// </summary>
        public const string EV_Zoom_In = "EV_Zoom_In";
        /// <summary>
        /// 播放控件|占满	
        /// </summary>
        public const string EV_Fit_Screen = "EV_Fit_Screen";
        /// <summary>
        /// 剪辑事件完成后	1x2x4x6x8x16x32x
        /// </summary>
        public const string EV_Clip_Speed = "EV_Clip_Speed";
        /// <summary>
        /// 剪辑事件完成后	(ClipApplyAll)同样执行速度
        /// </summary>
        public const string EV_Clip_Apply_All = "EV_Clip_Apply_All";
        /// <summary>
        /// 放大缩小事件完成后画布释放	(ZoomScreenDragFWClicked)鼠标按下拖动-鼠标松开：放大/缩小
        /// </summary>
        public const string EV_Zoom_Manual_Drag = "EV_Zoom_Manual_Drag";
        /// <summary>
        /// 放大缩小事件完成后画布释放	(ZoomButton)Zoom+-按钮改变比例
        /// </summary>
        public const string EV_Zoom_Buttom = "EV_Zoom_Buttom";
        /// <summary>
        /// 放大缩小事件完成后	(ApplyAll)同样执行缩放比例
        /// </summary>
        public const string EV_Zooms_Apply_All = "EV_Zooms_Apply_All";
        /// <summary>
        /// 放大缩小事件完成后	(ResetManualZoom)Reset：第一个Zoom事件恢复原尺寸
        /// </summary>
        public const string EV_Zoom_Manual_Reset = "EV_Zoom_Manual_Reset";
        /// <summary>
        /// 放大缩小事件完成后	(ApplyAll)同样执行缩放比例
        /// </summary>
        public const string EV_Spotlight_Apply_All = "EV_Spotlight_Apply_All";
        /// <summary>
        /// 预设样式事件完成后	进入编辑器首次
        /// </summary>
        public const string EV_Preset = "EV_Preset";
        /// <summary>
        /// 	预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Prompt_Show = "EV_Preset_Prompt_Show";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Prompt_Create = "EV_Preset_Prompt_Create";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_About = "EV_Preset_About";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Default = "EV_Preset_Default";
        /// <summary>
        /// 预设样式事件完成后	临时作用取消后恢复
        /// </summary>
        public const string EV_Preset_Default_Cancel = "EV_Preset_Default_Cancel";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Apply_Dialog_Show = "EV_Preset_Apply_Dialog_Show";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Apply_Dialog = "EV_Preset_Apply_Dialog";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Delete_Dialog_Show = "EV_Preset_Delete_Dialog_Show";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset_Delete_Dialog = "EV_Preset_Delete_Dialog";
        /// <summary>
        /// 预设样式事件完成后	
        /// </summary>
        public const string EV_Preset__Rename_Dialog_Show = "EV_Preset__Rename_Dialog_Show";

        /// <summary>
        /// 点击导出按钮触发	Export Setting弹窗出现时调用
        /// </summary>
        public const string EV_CreateVideo = "EV_CreateVideo";

        /// <summary>
        /// 运动模糊	设置|模糊
        /// </summary>
        public const string EV_Motion_Blur = "EV_Motion_Blur";
        /// <summary>
        /// 运动模糊	设置|Zoom
        /// </summary>
        public const string EV_Motion_Blur_Zoom = "EV_Motion_Blur_Zoom";
        /// <summary>
        /// 运动模糊	RESET按钮
        /// </summary>
        public const string EV_Motion_Blur_Zoom_Reset = "EV_Motion_Blur_Zoom_Reset";
        /// <summary>
        /// 运动模糊	设置|Screen
        /// </summary>
        public const string EV_Motion_Blur_Scree = "EV_Motion_Blur_Scree";
        /// <summary>
        /// 运动模糊	RESET按钮
        /// </summary>
        public const string EV_Motion_Blur_Scree_Reset = "EV_Motion_Blur_Scree_Reset";
        /// <summary>
        /// 运动模糊	设置|光标
        /// </summary>
        public const string EV_Motion_Blur_Cursor = "EV_Motion_Blur_Cursor";
        /// <summary>
        /// 运动模糊	RESET按钮
        /// </summary>
        public const string EV_Motion_Blur_Cursor_Reset = "EV_Motion_Blur_Cursor_Reset";

        /// <summary>
        /// 自动字幕	关闭或打开按钮
        /// </summary>
        public const string EV_Captions_Switch = "EV_Captions_Switch";
        /// <summary>
        /// 自动字幕	Generate按钮
        /// </summary>
        public const string EV_Captions_Generate = "EV_Captions_Generate";
        /// <summary>
        /// 自动字幕	生成功能完成
        /// </summary>
        public const string EV_Captions_Generate_Successful = "EV_Captions_Generate_Successful";
        /// <summary>
        /// 自动字幕	关闭按钮
        /// </summary>
        public const string EV_Captions_Generate_Cancel = "EV_Captions_Generate_Cancel";
        /// <summary>
        /// 自动字幕	Edit功能
        /// </summary>
        public const string EV_Captions_Generate_Edit = "EV_Captions_Generate_Edit";
        /// <summary>
        /// 自动字幕	Re-Generate按钮
        /// </summary>
        public const string EV_Captions_Generate_Regenerate = "EV_Captions_Generate_Regenerate";
        /// <summary>
        /// 自动字幕	Export按钮
        /// </summary>
        public const string EV_Captions_Generate_Export = "EV_Captions_Generate_Export";
        /// <summary>
        /// 自动字幕	Downloading Model 下载界面
        /// </summary>
        public const string EV_Captions_Downloading_Model = "EV_Captions_Downloading_Model";
        /// <summary>
        /// 自动字幕	Cancel按钮
        /// </summary>
        public const string EV_Captions_Downloading_Model_Cancel = "EV_Captions_Downloading_Model_Cancel";
        /// <summary>
        /// 自动字幕	Change切换记录类型
        /// </summary>
        public const string EV_Captions_Change = "EV_Captions_Change";
        /// <summary>
        /// 自动字幕	Back按钮
        /// </summary>
        public const string EV_Captions_Generate_Back = "EV_Captions_Generate_Back";
        /// <summary>
        /// 自动字幕	Size和Position调整
        /// </summary>
        public const string EV_Captions_Generate_Style = "EV_Captions_Generate_Style";
        #endregion

        #region Export_Video

        /// <summary>
        /// Export按钮	
        /// </summary>
        public const string Export_Click = "Export_Click";
        /// <summary>
        /// 编辑结果	
        /// </summary>
        public const string Export_Result = "Export_Result";
        /// <summary>
        /// 终止导出	编辑中
        /// </summary>
        public const string Export_Result_Cancel = "Export_Result_Cancel";

        #endregion

        #region Finish_Video

        /// <summary>
        /// 进入场景	包含导出成功、失败、被用户强制结束三种情况
        /// </summary>
        public const string Finish_Video_Export = "Finish_Video_Export";

        #endregion

        #region Prompt
        /// <summary>
        /// 订阅过期触发	来源：组件：1.奖励高亮弹窗2.OOC弹窗3.进入App或编辑器
        /// </summary>
        public const string Prompt_No_order = "Prompt_No_order";

        /// <summary>
        /// 无网络弹窗	由无网络引起的失败弹窗
        /// </summary>
        public const string Prompt_No_Network = "Prompt_No_Network";

        /// <summary>
        /// （来源于Login、Purchase_Product、Purchase_Prompt）	由未登录引起的失败弹窗
        /// </summary>
        public const string Prompt_Session_Expired = "Prompt_Session_Expired";

        /// <summary>
        /// 全局	App安装完成后打开App所有弹窗
        /// </summary>
        public const string Prompt_All_Window = "Prompt_All_Window";

        /// <summary>
        /// 关键窗口	提取关键弹窗曝光值
        /// </summary>
        public const string Prompt_Appear_Window = "Prompt_Appear_Window";

        /// <summary>
        /// 编辑器关闭弹窗	包括保存失败弹窗
        /// </summary>
        public const string Prompt_Close_Editor = "Prompt_Close_Editor";

        /// <summary>
        /// Buy按钮未登录弹窗	有未登录时触发
        /// </summary>
        public const string Prompt_Buy_Not_Login = "Prompt_Buy_Not_Login";

        /// <summary>
        /// Buy按钮已登录弹窗	已登录时触发
        /// </summary>
        public const string Prompt_Buy_Logged_In = "Prompt_Buy_Logged_In";

        /// <summary>
        /// 显示Activation Code弹窗	
        /// </summary>
        public const string Prompt_Activation_Code = "Prompt_Activation_Code";

        /// <summary>
        /// Bind操作结果弹窗	绑定code土后的结果
        /// </summary>
        public const string Prompt_Active_Result = "Prompt_Active_Result";

        /// <summary>
        /// 工程文件被损坏提示	区别于Project Failed
        /// </summary>
        public const string Prompt_File_Damaged = "Prompt_File_Damaged";

        /// <summary>
        /// Camera低版本驱动弹窗	NO_CAM Only
        /// </summary>
        public const string Prompt_Camera_Low_Version = "Prompt_Camera_Low_Version";

        /// <summary>
        /// 进入工程场景	删除工程文件时失败弹窗
        /// </summary>
        public const string Prompt_Project_Delete_Failed = "Prompt_Project_Delete_Failed";
        #endregion

        #region File_History
        /// <summary>
        /// 点击按钮事件	FH
        /// </summary>
        public const string FH_Click = "FH_Click";
        /// <summary>
        /// 首次开启App	-
        /// </summary>
        public const string FH_Prompt_Show = "FH_Prompt_Show";
        /// <summary>
        /// 双击、enter、more-Open	-
        /// </summary>
        public const string FH_Prompt_Open = "FH_Prompt_Open";
        /// <summary>
        /// 双击、Enter、More-Edit	
        /// </summary>
        public const string FH_Prompt_Edit = "FH_Prompt_Edit";
        /// <summary>
        /// 	删除事件
        /// </summary>
        public const string FH_Prompt_Delete = "FH_Prompt_Delete";

        #endregion

        #region Suggestions
        /// <summary>
        /// 任务栏右键菜单建议反馈完成后	
        /// </summary>
        public const string Sugges_Click = "Sugges_Click";

        #endregion

        #region Setting
        /// <summary>
        /// 开机自启动弹窗	
        /// </summary>
        public const string Setting_Show = "Setting_Show";
        /// <summary>
        /// 开机自启动弹窗	开关按钮
        /// </summary>
        public const string Setting_Auto_Start = "Setting_Auto_Start";

        #endregion

        #region Action
        /// <summary>
        /// 反馈弹窗出现时触发	
        /// </summary>
        public const string AT_Feedback_Show = "AT_Feedback_Show";
        /// <summary>
        /// 反馈内容	
        /// </summary>
        public const string AT_Feedback_Send = "AT_Feedback_Send";
        /// <summary>
        /// 语言选择按钮	
        /// </summary>
        public const string AT_Choose_Language = "AT_Choose_Language";
        /// <summary>
        /// Guid页面跳转链接	
        /// </summary>
        public const string AT_Guide_Click = "AT_Guide_Click";
        /// <summary>
        /// 退出弹窗	
        /// </summary>
        public const string AT_Exit_Click = "AT_Exit_Click";
        /// <summary>
        /// FAQ	
        /// </summary>
        public const string AT_FAQ = "AT_FAQ";

        #endregion

        #region Update_Show
        /// <summary>
        /// 弹窗	
        /// </summary>
        public const string US_Show = "US_Show";
        /// <summary>
        /// 稍后提醒按钮	
        /// </summary>
        public const string US_Remind_Me_Later = "US_Remind_Me_Later";
        /// <summary>
        /// 跳过此版本按钮	
        /// </summary>
        public const string US_Skip_Version = "US_Skip_Version";
        /// <summary>
        /// 更新按钮	
        /// </summary>
        public const string US_Update_Now = "US_Update_Now";
        /// <summary>
        /// 更新结果 	
        /// </summary>
        public const string US_Update_Result = "US_Update_Result";

        #endregion

        #region About
        /// <summary>
        /// Database展示	App启动完成
        /// </summary>
        public const string AB_Show = "AB_Show";
        /// <summary>
        /// About按钮	右键菜单，计算次数
        /// </summary>
        public const string AB_Show_Click = "AB_Show_Click";

        #endregion

        #region Login
        /// <summary>
        /// Log in按钮	displayers.AccountLogin、会员中心：CarouselTime登录
        /// </summary>
        public const string Login_Button = "Login_Button";
        /// <summary>
        /// 继续按钮	在登录界面点击后，数据来源于Login_Button的数量及该事件的数量
        /// </summary>
        public const string Login_Contiue = "Login_Contiue";

        #endregion

        #region Sign_Up
        /// <summary>
        /// Sign Up按钮(displayers.AccountLogin/OOCForm/会员中心：CarouselTime，每条来源可分开统计) 	
        /// </summary>
        public const string Sign_Up_Button = "Sign_Up_Button";

        /// <summary>
        /// 完成按钮	
        /// </summary>
        public const string Sign_Up_Account_Create = "Sign_Up_Account_Create";

        #endregion

        #region Open_Close
        /// <summary>
        /// 初次登录到OOC	初次点击OOC按钮时（displayers.AccountLogout）
        /// </summary>
        public const string OOC_First = "OOC_First";

        /// <summary>
        /// 从首页打开OOC	从首页AccountLogout打开OOC按钮（displayers.AccountLogout）
        /// </summary>
        public const string OOC_Open = "OOC_Open";

        /// <summary>
        /// 关闭OOC	OOC弹窗上X按钮
        /// </summary>
        public const string OOC_Close = "OOC_Close";
        #endregion

        #region Forgot_Password
        /// <summary>
        /// 忘记密码按钮	displayers.AccountLogin
        /// </summary>
        public const string Forgot_Password_Show = "Forgot_Password_Show";

        /// <summary>
        /// 发送按钮	displayers.ForgotPassword
        /// </summary>
        public const string Forgot_Password_Send = "Forgot_Password_Send";

        #endregion

        #region File
        /// <summary>
        /// 下载Desktop区分下载地点	数据来源：File_Click
        /// </summary>
        public const string Download_Install_Desktop = "Download_Install_Desktop";

        /// <summary>
        /// Click on the File menu. The Download_Install_Desktop comment above names this event as
        /// its data source, so both must be renamed together.
        /// </summary>
        public const string File_Click = "File_Click";

        /// <summary>
        /// 保存工程	
        /// </summary>
        public const string File_Save = "File_Save";
        /// <summary>
        /// 另存为工程	ProVersion:File_Save、FreeVersion:File_Save_As
        /// </summary>
        public const string File_Save_As = "File_Save_As";
        /// <summary>
        /// 	另存为工程结果
        /// </summary>
        public const string File_Save_As_Result = "File_Save_As_Result";
        /// <summary>
        /// 提取视频内容	
        /// </summary>
        public const string File_Extraction = "File_Extraction";
        /// <summary>
        /// 	提取视频结果
        /// </summary>
        public const string File_Extraction_Result = "File_Extraction_Result";
        /// <summary>
        /// 存储位置	
        /// </summary>
        public const string Setting_Save_Location = "Setting_Save_Location";
        /// <summary>
        /// 导出位置	
        /// </summary>
        public const string Setting_Export_Location = "Setting_Export_Location";
        /// <summary>
        /// 重新加载保存的工程结果	
        /// </summary>
        public const string File_Save_Resume = "File_Save_Resume";
        /// <summary>
        /// 打开文件位置	
        /// </summary>
        public const string File_Location = "File_Location";
        /// <summary>
        /// 删除历史记录	
        /// </summary>
        public const string File_Delete = "File_Delete";
        /// <summary>
        /// 点击恢复	
        /// </summary>
        public const string File_Crash_Recovery = "File_Crash_Recovery";

        #endregion

        #region Setting
        /// <summary>
        /// 录制图标显示模式	
        /// </summary>
        public const string Setting_Rec_Icon = "Setting_Rec_Icon";
        /// <summary>
        /// 任务栏图标显示模式	
        /// </summary>
        public const string Setting_Rec_Taskbar = "Setting_Rec_Taskbar";
        /// <summary>
        /// 录制Zoom-2x模式	
        /// </summary>
        public const string Setting_Rec_Zoom = "Setting_Rec_Zoom";
        /// <summary>
        /// 导出GPU模式	
        /// </summary>
        public const string Setting_GPU = "Setting_GPU";
        /// <summary>
        /// GPU	RTX50不兼容时触发
        /// </summary>
        public const string EV_Pop_GPU_Show = "EV_Pop_GPU_Show";
        /// <summary>
        /// 取消弹窗	RTX50不兼容时触发记录
        /// </summary>
        public const string EV_Pop_GPU_Guide = "EV_Pop_GPU_Guide";
        /// <summary>
        /// 自定义区域选择	
        /// </summary>
        public const string CV_Custom_Select = "CV_Custom_Select";
        /// <summary>
        /// 录制摄像头联动开关	
        /// </summary>
        public const string CV_REC_Setting = "CV_REC_Setting";
        /// <summary>
        /// 录制过程中预览开关	
        /// </summary>
        public const string Setting_Video_Play = "Setting_Video_Play";
        /// <summary>
        /// 录制倒计时	
        /// </summary>
        public const string Setting_Record_CountDown = "Setting_Record_CountDown";
        /// <summary>
        /// 录制质量	
        /// </summary>
        public const string Setting_Record_Quality = "Setting_Record_Quality";
        /// <summary>
        /// 导出默认设置开关	
        /// </summary>
        public const string Setting_Export_Deauflt_Setting = "Setting_Export_Deauflt_Setting";

        #endregion

        #region Top
        /// <summary>
        /// 充值Pop登录弹窗出现	
        /// </summary>
        public const string Topup_AD_Show = "Topup_AD_Show";
        /// <summary>
        /// "Topup Now按钮	"
        /// </summary>
        public const string Click_Topup_Now = "Click_Topup_Now";
        /// <summary>
        /// Camera在+层点击	
        /// </summary>
        public const string EV_Camera_Crop = "EV_Camera_Crop";
        /// <summary>
        /// Camera在+层+抠图	
        /// </summary>
        public const string EV_Camera_Add_Avatar = "EV_Camera_Add_Avatar";
        /// <summary>
        /// 移除背景ParementSelection
        /// </summary>
        public const string EV_Camera_Removal_Select = "EV_Camera_Removal_Select";
        /// <summary>
        /// 移除背景Removal Result
        /// </summary>
        public const string EV_Camera_Removal_Result = "EV_Camera_Removal_Result";
        /// <summary>
        /// 进入Picture Genrator
        /// </summary>
        public const string EV_Avatar = "EV_Avatar";
        /// <summary>
        /// "进入Picture Genrator Gallery	"
        /// </summary>
        public const string EV_Avatar_See_All_Avata = "EV_Avatar_See_All_Avata";
        /// <summary>
        /// 进入Picture Genrator	
        /// </summary>
        public const string EV_Avatar_Generator = "EV_Avatar_Generator";
        /// <summary>
        /// 完成Genrator生成	
        /// </summary>
        public const string EV_Avatar_Generator_Result = "EV_Avatar_Generator_Result";
        /// <summary>
        /// Apply-to-Camera按钮	
        /// </summary>
        public const string EV_Avatar_Apply_to_Camera = "EV_Avatar_Apply_to_Camera";
        /// <summary>
        /// 	button-slider-trim点击	
        /// </summary>
        public const string EV_Cut = "EV_Cut";
        /// <summary>
        /// auto-cut-Recognition按钮	
        /// </summary>
        public const string EV_Cut_Recognition = "EV_Cut_Recognition";
        /// <summary>
        /// Recognition接口完成返回	
        /// </summary>
        public const string EV_Cut_Recognition_Result = "EV_Cut_Recognition_Result";
        /// <summary>
        /// 再次点击Recognition按钮	
        /// </summary>
        public const string EV_Cut_Recognition_Again = "EV_Cut_Recognition_Again";
        /// <summary>
        /// View全局按钮	
        /// </summary>
        public const string EV_Cut_Recognition_View = "EV_Cut_Recognition_View";
        /// <summary>
        /// View单个列表的View按钮	
        /// </summary>
        public const string EV_Cut_Recognition_Show = "EV_Cut_Recognition_Show";
        /// <summary>
        /// View单个列表中的Mark按钮	
        /// </summary>
        public const string EV_Cut_Recognition_Mark = "EV_Cut_Recognition_Mark";
        /// <summary>
        /// View单个列表中的Restore按钮	
        /// </summary>
        public const string EV_Cut_Recognition_Restore = "EV_Cut_Recognition_Restore";
        /// <summary>
        /// View单个列表中的Delete按钮	
        /// </summary>
        public const string EV_Cut_Recognition_Delete = "EV_Cut_Recognition_Delete";
        /// <summary>
        /// View全局List中的Filter下拉选择	
        /// </summary>
        public const string EV_Cut_Recognition_Filter = "EV_Cut_Recognition_Filter";
        /// <summary>
        ///  	点击Reset	
        /// </summary>
        public const string EV_Cut_Recognition_Reset = "EV_Cut_Recognition_Reset";
        /// <summary>
        /// 	弹出验证提示框	
        /// </summary>
        public const string EV_Cut_Recognition_Reset_Pop = "EV_Cut_Recognition_Reset_Pop";
        /// <summary>
        ///  	弹出验证提示框后点击YES	
        /// </summary>
        public const string EV_Cut_Recognition_Reset_Pop_Yes = "EV_Cut_Recognition_Reset_Pop_Yes";
        /// <summary>
        /// 	Recognition失败
        /// </summary>
        public const string EV_Cut_Recognition_Failed_Show = "EV_Cut_Recognition_Failed_Show";
        /// <summary>
        /// Recognition失败后的重试	
        /// </summary>
        public const string EV_Cut_Recognition_Failed_Retry = "EV_Cut_Recognition_Failed_Retry";
        /// <summary>
        /// 备忘录打开	
        /// </summary>
        public const string EV_Notion = "EV_Notion";
        /// <summary>
        /// 	备忘录进入View内容	
        /// </summary>
        public const string EV_Notion_View = "EV_Notion_View";
        /// <summary>
        /// 备忘录进入View内容取消按钮	
        /// </summary>
        public const string EV_Notion_Cancel = "EV_Notion_Cancel";

        /// <summary>
        /// 充值Pop弹窗出现	
        /// </summary>
        public const string Prompt_upgrade2 = "Prompt_upgrade2.0";
        /// <summary>
        /// Upgrade now按钮	
        /// </summary>
        public const string Prompt_upgrade2_upgrade = "Prompt_upgrade2.0_upgrade";
        /// <summary>
        /// GenerateEntrance入口	
        /// </summary>
        public const string EV_Captions_Generate2 = "EV_Captions_Generate2";
        /// <summary>
        /// GenerateResult结果	
        /// </summary>
        public const string EV_Captions_Generate2_Result = "EV_Captions_Generate2_Result";
        /// <summary>
        /// EditFun	
        /// </summary>
        public const string EV_Captions_Generate2_Edit = "EV_Captions_Generate2_Edit";
        /// <summary>
        /// Regenerate按钮
        /// </summary>
        public const string EV_Captions_Generate2_Regenerate = "EV_Captions_Generate2_Regenerate";
        /// <summary>
        /// RegenerateResult结果	
        /// </summary>
        public const string EV_Captions_Generate2_Regenerate_Result = "EV_Captions_Generate2_Regenerate_Result";
        /// <summary>
        /// View文本框
        /// </summary>
        public const string EV_Captions_Generate2_View = "EV_Captions_Generate2_View";

        /// <summary>
        ///  EV_Pop_Export	
        /// </summary>
        public const string EV_Pop_Export = "EV_Pop_Export";
        /// <summary>
        /// Import按钮	
        /// </summary>
        public const string EV_Pop_Import = "EV_Pop_Import";
        #endregion


        #region User
        /// <summary>
        /// 导出sync project	
        /// </summary>
        public const string Export_Sync_Setting = "Export_Sync_Setting";
        #endregion

        #region FH_Offer

        /// <summary>
        /// 折扣广告曝光量	折扣广告曝光量
        /// </summary>
        public const string Summer_Offer_Banner_Show = "Summer_Offer_Banner_Show";

        /// <summary>
        /// 折扣按钮点击量	折扣按钮点击量
        /// </summary>
        public const string Summer_Offer_Banner_Click = "Summer_Offer_Banner_Click";
        #endregion

        #region File_History_New_Prompt

        /// <summary>
        /// PU_Banner曝光量	PU_Banner曝光量
        /// </summary>
        public const string PU_Banner_Show = "PU_Banner_Show";

        /// <summary>
        /// "PU_Banner关闭按钮	"
        /// </summary>
        public const string PU_Banner_close = "PU_Banner_close";

        /// <summary>
        /// "PU_Banner切换按钮	"
        /// </summary>
        public const string PU_Banner_switch_roadmap = "PU_Banner_switch_roadmap";

        /// <summary>
        /// 折扣广告曝光量	折扣广告曝光量	
        /// </summary>
        public const string BlackFriday_Offer_Banner_Show = "BlackFriday_Offer_Banner_Show";

        /// <summary>
        /// 折扣广告点击量	折扣广告点击量
        /// </summary>
        public const string BlackFriday_Offer_Banner_Click = "BlackFriday_Offer_Banner_Click";

        /// <summary>
        /// "PU_Banner升级按钮	"
        /// </summary>
        public const string PU_Banner_click_upgrade = "PU_Banner_click_upgrade";

        /// <summary>
        /// PU_Banner功能切换按钮
        /// </summary>
        public const string PU_Banner_switch_feature = "PU_Banner_switch_feature";
        #endregion

        #region Share_Video
        /// <summary>
        /// Share_Video events below carry no summary. Each value equals its field name, and that
        /// string is the key the analytics reports group on.
        /// </summary>
        public const string SV_Click = "SV_Click";

        /// <summary>
        /// Upload starts and results are separate events, so a result count can be compared against
        /// the number of uploads started.
        /// </summary>
        public const string SV_Upload = "SV_Upload";
        /// <summary>
        /// Export result reported for the share flow. It is distinct from Export_Result so that
        /// sharing and normal export are counted apart.
        /// </summary>
        public const string SV_Export_Result = "SV_Export_Result";
        /// <summary>
        /// Cancel during the share export step, before any upload begins.
        /// </summary>
        public const string SV_Export_Cancel = "SV_Export_Cancel";
        /// <summary>
        /// Outcome of the upload itself, reported after the share export has finished.
        /// </summary>
        public const string SV_Upload_Result = "SV_Upload_Result";
        /// <summary>
        /// Cancel during the upload step, separate from SV_Export_Cancel.
        /// </summary>
        public const string SV_Upload_Cancel = "SV_Upload_Cancel";
        /// <summary>
        /// Result popup shown once sharing completes. The fields that follow record actions taken
        /// inside that popup.
        /// </summary>
        public const string SV_Pop_Result_Show = "SV_Pop_Result_Show";
        /// <summary>
        /// The View action in the share result popup.
        /// </summary>
        public const string SV_Pop_Result_View = "SV_Pop_Result_View";
        /// <summary>
        /// Link copy in the share result popup.
        /// </summary>
        public const string SV_Pop_Result_Copy = "SV_Pop_Result_Copy";
        /// <summary>
        /// Visibility change in the share result popup.
        /// </summary>
        public const string SV_Pop_Result_Visible = "SV_Pop_Result_Visible";
        /// <summary>
        /// Password change in the share result popup.
        /// </summary>
        public const string SV_Pop_Result_Password = "SV_Pop_Result_Password";
        /// <summary>
        /// Password reset in the share result popup.
        /// </summary>
        public const string SV_Pop_Result_Password_Reset = "SV_Pop_Result_Password_Reset";
        /// <summary>
        /// Popup shown when there is not enough space. The value spells "Expend" in the next field,
        /// and it must stay as written to match existing data.
        /// </summary>
        public const string SV_Pop_NoSpace_Show = "SV_Pop_NoSpace_Show";
        /// <summary>
        /// The expand action in the no-space popup. The spelling is part of the reported event
        /// name.
        /// </summary>
        public const string SV_Pop_NoSpace_Expend = "SV_Pop_NoSpace_Expend";
        /// <summary>
        /// Space popup that is distinct from the no-space popup, with its own show and expand pair.
        /// </summary>
        public const string SV_Pop_Space_Show = "SV_Pop_Space_Show";
        /// <summary>
        /// The expand action in the space popup, spelled "Expand", unlike SV_Pop_NoSpace_Expend.
        /// </summary>
        public const string SV_Pop_Space_Expand = "SV_Pop_Space_Expand";
        /// <summary>
        /// Space expansion counted under the User prefix rather than the SV prefix, so it can be
        /// reported outside the share flow.
        /// </summary>
        public const string User_Space_Expand = "User_Space_Expand";
        #endregion

        #region Exception
        /// <summary>
        /// 异常	2
        /// </summary>
        public const string Exception = "Exception";
        /// <summary>
        /// 顶部菜单	3
        /// </summary>
        public const string Top_Menu = "Top_Menu";
        #endregion

        #region Finish_Video
        /// <summary>
        /// Preview按钮	1
        /// </summary>
        public const string Finish_Video_Show = "Finish_Video_Show";
        /// <summary>
        /// Share按钮	2
        /// </summary>
        public const string Finish_Video_Share = "Finish_Video_Share";
        #endregion

        #region FH_Prompt_Delete

        /// <summary>
        ///  监测：File History向下查找无效视频（文件被移走或无效文件）	1
        /// </summary>
        public const string FH_Prompt_Delete_Invalid_File = "FH_Prompt_Delete_Invalid_File";
        #endregion

        #region CV_Enable_Win

        /// <summary>
        /// Enable弹窗	展示1
        /// </summary>
        public const string CV_Enable_Win = "CV_Enable_Win";
        /// <summary>
        /// Enableboth按钮	1
        /// </summary>
        public const string CV_Enable_Win_Click = "CV_Enable_Win_Click";
        #endregion

        #region CV_record_error_reason

        /// <summary>
        /// Reason	计录错误原因（v2支持国际化）
        /// </summary>
        public const string CV_record_error_reason = "CV_record_error_reason";
        #endregion

        #region CV_REC_Pop_Hotkey

        /// <summary>
        ///  展示	3
        /// </summary>
        public const string CV_REC_Pop_Hotkey = "CV_REC_Pop_Hotkey";
        #endregion

        #region Teleprompter

        /// <summary>
        /// Click on the teleprompter entry. It is counted separately from Teleprompter_Pop_Show,
        /// which is recorded once per opening.
        /// </summary>
        public const string Teleprompter_Click = "Teleprompter_Click";
        /// <summary>
        /// 打开语音提示展示	teleprompterwindow，触发：前台录制，后台录制，编辑器中打开提词器窗口 --所有来源都算，如果重复打开提取只记录一次
        /// </summary>
        public const string Teleprompter_Pop_Show = "Teleprompter_Pop_Show";
        /// <summary>
        /// Teleprompter window closed.
        /// </summary>
        public const string Teleprompter_Pop_Close = "Teleprompter_Pop_Close";
        /// <summary>
        /// Play pressed in the teleprompter window. It pairs with Teleprompter_Pop_Pause.
        /// </summary>
        public const string Teleprompter_Pop_Play = "Teleprompter_Pop_Play";
        /// <summary>
        /// 	点击次数
        /// </summary>
        public const string Teleprompter_Pop_Pause = "Teleprompter_Pop_Pause";
        /// <summary>
        /// Text color changed in the teleprompter window.
        /// </summary>
        public const string Teleprompter_Pop_Color = "Teleprompter_Pop_Color";
        /// <summary>
        /// Scroll speed changed in the teleprompter window.
        /// </summary>
        public const string Teleprompter_Pop_Speed = "Teleprompter_Pop_Speed";
        /// <summary>
        /// Window opacity changed in the teleprompter window.
        /// </summary>
        public const string Teleprompter_Pop_Opacity = "Teleprompter_Pop_Opacity";
        /// <summary>
        /// Teleprompter settings reset.
        /// </summary>
        public const string Teleprompter_Pop_Reset = "Teleprompter_Pop_Reset";
        #endregion

        #region Invite_new_user

        /// <summary>
        /// 角标icon在系统右下角icon hover展示点击统计
        /// </summary>
        public const string Invite_new_user_click__icon = "Invite_new_user_click__icon";
        /// <summary>
        /// 广告点击统计：有两个start按钮，两个start按钮都应该统计到AD_Show_Invite_New_User埋点中
        /// </summary>
        public const string Invite_new_user_adshow_click = "Invite_new_user_adshow_click";

        /// <summary>
        /// inviteNewUser activation pop弹窗用户点击量
        /// </summary>
        public const string Invite_new_user_banner_view = "Invite_new_user_banner_view";
        #endregion

        #region Prompt_Active_Code_judge
        /// <summary>
        /// new操作点击量
        /// </summary>
        public const string Prompt_Active_Code_judge = "Prompt_Active_Code_judge";


        #endregion

        #region import_video_create_project
        /// <summary>
        /// Import-video events. Opening the import entry, the import itself and its result are
        /// three separate steps, so drop-off between them can be measured.
        /// </summary>
        public const string Open_Import_Video = "Open_Import_Video";
        /// <summary>
        /// The import action that follows Open_Import_Video.
        /// </summary>
        public const string Import_Video = "Import_Video";
        /// <summary>
        /// The value is lowercase, unlike the neighbouring event names. It must stay exactly as
        /// written to match existing reports.
        /// </summary>
        public const string import_video_result = "import_video_result";
        #endregion

        #region Open_Login_Popup
        /// <summary>
        /// Login popup opened. This is separate from Login_Button, which counts clicks on the
        /// button itself.
        /// </summary>
        public const string Open_Login_Popup = "Open_Login_Popup";
        #endregion
        
        #region EV_Captions

        /// <summary>
        /// Entry into the captions feature. The more specific EV_Captions_* events follow from it.
        /// </summary>
        public const string EV_Captions = "EV_Captions";

        #endregion
        /// <summary>
        /// Captions shown using the local option. It pairs with EV_Captions_Show_Paid so the two
        /// paths are counted apart.
        /// </summary>
        public const string EV_Captions_Show_Local = "EV_Captions_Show_Local";
        /// <summary>
        /// Captions shown using the paid option.
        /// </summary>
        public const string EV_Captions_Show_Paid = "EV_Captions_Show_Paid";

        #region EV_Crop
        /// <summary>
        /// 裁剪	
        /// </summary>
        public const string EV_Camera = "EV_Camera";
        #endregion

        #region EV_Captions_Generate_Pop

        /// <summary>
        /// EV_Captions_Generate_Pop
        /// </summary>
        public const string EV_Captions_Generate_Pop = "EV_Captions_Generate_Pop";

        /// <summary>
        /// Confirmation in the caption-generate popup. It follows EV_Captions_Generate_Pop.
        /// </summary>
        public const string EV_Captions_Generate_Pop_Confirm = "EV_Captions_Generate_Pop_Confirm";

        #endregion

        #region CV_Device

        /// <summary>
        /// CV_Device_Driver_First	
        /// </summary>
        public const string CV_Device_Driver_First = "CV_Device_Driver_First";

        /// <summary>
        /// CV_Device_Driver_First初次安装Camera成功	事件来源：编辑器Camera+层的弹窗，录制的Enable弹窗,展示在描述文字的上方
        /// </summary>
        public const string CV_Device_Driver_First_Result = "CV_Device_Driver_First_Result";

        /// <summary>
        /// CV_Device_Driver二次安装界面展示
        /// </summary>
        public const string CV_Device_Driver_Show = "CV_Device_Driver_Show";

        /// <summary>
        /// CV_Device_Driver_Result驱动安装成功，即NO_CAM已安装忽略SOFTCAM_NO_PERMISSION
        /// </summary>
        public const string CV_Device_Driver_Result = "CV_Device_Driver_Result";

        /// <summary>
        /// EV_Pop_Driver相关的弹窗中包含"Pop_Driver"关键词
        /// </summary>
        public const string CV_Device_Driver_Pop = "CV_Device_Driver_Pop";

        /// <summary>
        /// Uninstall
        /// </summary>
        public const string CV_Device_Driver_Pop_Uninstall = "CV_Device_Driver_Pop_Uninstall";
        #endregion

        #region Edit_Video
        
        /// <summary>
        /// 显示光标按钮
        /// </summary>
        public const string EV_Clip_Show_Curosr = "EV_Clip_Show_Curosr";
        /// <summary>
        /// Mode切换按钮	2
        /// </summary>
        public const string EV_Zoom_Mode = "EV_Zoom_Mode";
        /// <summary>
        /// 强度滑块	2
        /// </summary>
        public const string EV_Zoom_3D_Auto_Intensity = "EV_Zoom_3D_Auto_Intensity";

        /// <summary>
        /// Autozoom指引事件，用户指引的订阅用户结果	1
        /// </summary>;
        public const string Onboarding_close = "Onboarding_close";

        /// <summary>
        /// 标注	2
        /// </summary>
        public const string EV_Annotation = "EV_Annotation";
        /// <summary>
        /// 标注|添加文本	2
        /// </summary>
        public const string EV_Annotation_Add_Text = "EV_Annotation_Add_Text";
        /// <summary>
        /// 标注|添加形状	1
        /// </summary>
        public const string EV_Annotation_Add_Shape = "EV_Annotation_Add_Shape";
        /// <summary>
        /// 标注|添加Mask	2
        /// </summary>
        public const string EV_Annotation_Add_Mask = "EV_Annotation_Add_Mask";
        /// <summary>
        /// 标注|文本输入	1
        /// </summary>
        public const string EV_Annotation_Text_Enter = "EV_Annotation_Text_Enter";
        /// <summary>
        /// 标注|文本调整	1
        /// </summary>
        public const string EV_Annotation_Text_Adjust = "EV_Annotation_Text_Adjust";
        /// <summary>
        /// 标注|调整形状大小	1
        /// </summary>
        public const string EV_Annotation_Shape__Adjust = "EV_Annotation_Shape__Adjust";

        /// <summary>
        /// 玻璃片	2
        /// </summary>
        public const string EV_Annotation_Glass__Adjust = "EV_Annotation_Glass__Adjust";
        /// <summary>
        /// 玻璃离子自动清除	1
        /// </summary>
        public const string EV_Annotation_Auto_Delete = "EV_Annotation_Auto_Delete";

        /// <summary>
        /// Glass annotation settings applied to all annotations.
        /// </summary>
        public const string EV_Annotation_Glass_Apply_To_All = "EV_Annotation_Glass_Apply_To_All";
        /// <summary>
        /// Entry into the mask feature. EV_Mask_Add and EV_Annotation_Mask_Adjust record the later
        /// steps.
        /// </summary>
        public const string EV_Mask = "EV_Mask";
        /// <summary>
        /// A mask annotation was adjusted.
        /// </summary>
        public const string EV_Annotation_Mask_Adjust = "EV_Annotation_Mask_Adjust";

        /// <summary>
        /// Timeline interaction event.
        /// </summary>
        public const string EV_Timeline = "EV_Timeline";
        /// <summary>
        /// Timeline shown.
        /// </summary>
        public const string EV_Timeline_Show = "EV_Timeline_Show";
        /// <summary>
        /// 时间轴样式打点	2
        /// </summary>
        public const string EV_Timeline_Multi_Popus = "EV_Timeline_Multi_Popus";
        /// <summary>
        /// 样式打点之后调整	1
        /// </summary>
        public const string EV_Timeline_Multi_Popus_adjust = "EV_Timeline_Multi_Popus_adjust";
        /// <summary>
        /// 删除当前Asset	4
        /// </summary>
        public const string EV_Delete_All_Clip = "EV_Delete_All_Clip";
        /// <summary>
        /// 遮罩事件	3
        /// </summary>
        public const string EV_Mask_Add = "EV_Mask_Add";

        /// <summary>
        /// Hotkey display feature. The fields that follow each record one of its settings.
        /// </summary>
        public const string EV_Hotkey = "EV_Hotkey";
        /// <summary>
        /// The hotkey display was shown or toggled.
        /// </summary>
        public const string EV_Hotkey_Show = "EV_Hotkey_Show";
        /// <summary>
        /// Hotkey display style changed.
        /// </summary>
        public const string EV_Hotkey_Style = "EV_Hotkey_Style";
        /// <summary>
        /// Hotkey display size changed.
        /// </summary>
        public const string EV_Hotkey_Size = "EV_Hotkey_Size";
        /// <summary>
        /// Hotkey display position changed.
        /// </summary>
        public const string EV_Hotkey_Position = "EV_Hotkey_Position";
        /// <summary>
        /// Hotkey display opacity changed.
        /// </summary>
        public const string EV_Hotkey_Opacity = "EV_Hotkey_Opacity";
        /// <summary>
        /// Hotkey display mode changed.
        /// </summary>
        public const string EV_Hotkey_Display = "EV_Hotkey_Display";

        /// <summary>
        /// 导出设置开始导出按钮	真实点击导出
        /// </summary>
        public const string Export_Start = "Export_Start";
        /// <summary>
        /// 光标	
        /// </summary>
        public const string EV_Cursor = "EV_Cursor";
        /// <summary>
        /// 运动	
        /// </summary>
        public const string EV_Motion = "EV_Motion";

        /// <summary>
        /// Motion settings for the cursor. The Style and Customize fields below split these into
        /// preset choices and manual edits.
        /// </summary>
        public const string EV_Motion_Cursor = "EV_Motion_Cursor";
        /// <summary>
        /// Cursor motion preset chosen.
        /// </summary>
        public const string EV_Motion_Cursor_Style = "EV_Motion_Cursor_Style";
        /// <summary>
        /// Cursor motion customization opened.
        /// </summary>
        public const string EV_Motion_Cursor_Customize = "EV_Motion_Cursor_Customize";
        /// <summary>
        /// Drag made while customizing cursor motion.
        /// </summary>
        public const string EV_Motion_Cursor_Customize_Drag = "EV_Motion_Cursor_Customize_Drag";
        /// <summary>
        /// Zoom motion preset chosen.
        /// </summary>
        public const string EV_Motion_Zoom_Style = "EV_Motion_Zoom_Style";
        /// <summary>
        /// Zoom motion customization opened.
        /// </summary>
        public const string EV_Motion_Zoom_Customize = "EV_Motion_Zoom_Customize";
        /// <summary>
        /// Drag made while customizing zoom motion.
        /// </summary>
        public const string EV_Motion_Zoom_Customize_Drag = "EV_Motion_Zoom_Customize_Drag";
        /// <summary>
        /// Fixed zoom selected.
        /// </summary>
        public const string EV_Fixed_Zoom = "EV_Fixed_Zoom";

        #endregion

        #region FH_Share
        /// <summary>
        /// FH列表分享按钮点击	
        /// </summary>
        public const string FH_Share = "FH_Share";
        /// <summary>
        /// 分享Web页面刷新按钮	
        /// </summary>
        public const string FH_Share_Refresh = "FH_Share_Refresh";
        /// <summary>
        /// 分享Web页面的Copy数次	
        /// </summary>
        public const string FH_Share_Copy = "FH_Share_Copy";
        /// <summary>
        /// 分享web页面的Delete按钮	
        /// </summary>
        public const string FH_Share_Delete = "FH_Share_Delete";
        /// <summary>
        /// 分享web页面的Delete弹出提示	
        /// </summary>
        public const string FH_Share_Delete_Show = "FH_Share_Delete_Show";
        /// <summary>
        ///  分享web页面Delete确认	
        /// </summary>
        public const string FH_Share_Delete_Confirm = "FH_Share_Delete_Confirm";
        /// <summary>
        /// 分享web页面取消按钮	
        /// </summary>
        public const string FH_Share_Delete_Cancel = "FH_Share_Delete_Cancel";
        /// <summary>
        /// 进入分享的设置所有用户事件	
        /// </summary>
        public const string FH_Share_Setting = "FH_Share_Setting";
        /// <summary>
        /// "分享设置Public/Private切换弹窗	"
        /// </summary>
        public const string FH_Share_Setting_Show = "FH_Share_Setting_Show";
        /// <summary>
        /// 分享设置的点击Copy的【数次】	
        /// </summary>
        public const string FH_Share_Setting_Copy = "FH_Share_Setting_Copy";
        /// <summary>
        /// 分享设置的Public/Private切换【确认】	
        /// </summary>
        public const string FH_Share_Setting_Visible = "FH_Share_Setting_Visible";
        /// <summary>
        /// 	分享设置的变更密码事件	
        /// </summary>
        public const string FH_Share_Setting_Password = "FH_Share_Setting_Password";
        /// <summary>
        /// 分享设置的密码的Reset按钮	
        /// </summary>
        public const string FH_Share_Setting_Password_Reset = "FH_Share_Setting_Password_Reset";
        #endregion

        #region Expired_Retention

        /// <summary>
        /// 倒计时到达埋点
        /// </summary>
        public const string Expired_Retention_View = "Expired_Retention_View";

        /// <summary>
        /// 倒计时&这个版本功能体验卡片领取Claim按钮点击量
        /// </summary>
        public const string Expired_Retention_Click_Get = "Expired_Retention_Click_Get";
        #endregion

        #region Invite_Compaign

        /// <summary>
        /// 完成录制went from here触发（直接取消）
        /// </summary>
        public const string Invite_Compaign_Click_Icon = "Invite_Compaign_Click_Icon";

        /// <summary>
        /// 完成录制went from here触发（非直接入口）
        /// </summary>
        public const string Invite_Compaign_Click_Login_Get = "Invite_Compaign_Click_Login_Get";

        /// <summary>
        /// 复制活动中的inviteCode的Copy
        /// </summary>
        public const string Invite_Compaign_Click_Copy = "Invite_Compaign_Click_Copy";

        /// <summary>
        /// 从invte_new_user_compaign_code点击后，Invite存在时触发
        /// </summary>
        public const string Invite_Compaign_Launch = "Invite_Compaign_Launch";

        /// <summary>
        /// 点击Click to get按钮
        /// </summary>
        public const string Invite_Compaign_Login_Guide_View = "Invite_Compaign_Login_Guide_View";

        /// <summary>
        /// 蒙层的overlayer关闭OOL弹窗,通过点击装饰图、点击SignOut后登陆，未通过按钮激活
        /// </summary>
        public const string Invite_Compaign_Login_guide_Click = "Invite_Compaign_Login_guide_Click";

        /// <summary>
        /// 领取奖励跳转订阅界面
        /// </summary>
        public const string Invite_Compaign_Offer_View = "Invite_Compaign_Offer_View";

        /// <summary>
        /// 领取活动奖励
        /// </summary>
        public const string Invite_Compaign_Offer_View_Claim = "Invite_Compaign_Offer_View_Claim";
        #endregion

        /// <summary>
        /// Annotation copied. It pairs with EV_Annotation_Paste.
        /// </summary>
        public const string EV_Annotation_Copy = "EV_Annotation_Copy";

        #region EV_Annotation_Paste

        /// <summary>
        /// EV_Annotation_Paste	
        /// </summary>
        public const string EV_Annotation_Paste = "EV_Annotation_Paste";
        #endregion

        #region EV_Canva_Vertical_Fill

        /// <summary>
        /// EV_Canva_Vertical_Fill	
        /// </summary>
        public const string EV_Canva_Vertical_Fill = "EV_Canva_Vertical_Fill";
        #endregion

        #region EV_Typing
        /// <summary>
        /// Typing effect panel shown.
        /// </summary>
        public const string EV_Typing_Show = "EV_Typing_Show";
        /// <summary>
        /// Typing effect deleted.
        /// </summary>
        public const string EV_Typing_Delete = "EV_Typing_Delete";
        /// <summary>
        /// Typing effect applied.
        /// </summary>
        public const string EV_Typing_Apply = "EV_Typing_Apply";
        #endregion


        #region EV_Background_Music
        /// <summary>
        /// 添加背景音乐
        /// </summary>
        public const string EV_Background_Music_Add = "EV_Background_Music_Add";
        /// <summary>
        /// 添加失败
        /// </summary>
        public const string EV_Background_Music_Add_Failed = "EV_Background_Music_Add_Failed";
        /// <summary>
        /// 点击播放
        /// </summary>
        public const string EV_Background_Music_Play = "EV_Background_Music_Play";
        /// <summary>
        /// 点击删除
        /// </summary>
        public const string EV_Background_Music_Delete = "EV_Background_Music_Delete";

        /// <summary>
        /// 点击背景音乐展示
        /// </summary>
        public const string EV_Background_Music_Edit_Show = "EV_Background_Music_Edit_Show";
        /// <summary>
        /// 点击应用按钮
        /// </summary>
        public const string EV_Background_Music_Edit_Apply = "EV_Background_Music_Edit_Apply";
        /// <summary>
        /// 编辑时播放按钮
        /// </summary>
        public const string EV_Background_Music_Edit_Play = "EV_Background_Music_Edit_Play";
        /// <summary>
        /// 点击取消按钮
        /// </summary>
        public const string EV_Background_Music_Edit_Cancel = "EV_Background_Music_Edit_Cancel";
        /// <summary>
        /// 设置音量
        /// </summary>
        public const string EV_Background_Music_Set_Volume = "EV_Background_Music_Set_Volume";
        /// <summary>
        /// 设置淡入
        /// </summary>
        public const string EV_Background_Music_Set_FadeIn = "EV_Background_Music_Set_FadeIn";
        /// <summary>
        /// 设置淡出
        /// </summary>
        public const string EV_Background_Music_Set_FadeOut = "EV_Background_Music_Set_FadeOut";
        /// <summary>
        /// 点击循环按钮
        /// </summary>
        public const string EV_Background_Music_Set_Loop = "EV_Background_Music_Set_Loop";
        /// <summary>
        /// 点击时间范围按钮
        /// </summary>
        public const string EV_Background_Music_Set_Apply_Range = "EV_Background_Music_Set_Apply_Range";
        /// <summary>
        ///背景音乐类型展示
        /// </summary>
        public const string EV_Background_Music_Type_Show = "EV_Background_Music_Type_Show";
        #endregion

        #region EV_Audio

        /// <summary>
        /// 音频	开关	麦克风左侧点击右侧点击
        /// </summary>
        public const string EV_Audio = "EV_Audio";
        /// <summary>
        /// 音频	开关	关闭/打开
        /// </summary>
        public const string EV_Audio_Switch = "EV_Audio_Switch";
        /// <summary>
        /// Audio muted.
        /// </summary>
        public const string EV_Audio_Mute = "EV_Audio_Mute";
        /// <summary>
        /// Audio enhancement used.
        /// </summary>
        public const string EV_Audio_Enhance = "EV_Audio_Enhance";
        /// <summary>
        /// Noise reduction used.
        /// </summary>
        public const string EV_Audio_Noise_Reduction = "EV_Audio_Noise_Reduction";
        /// <summary>
        /// Microphone beauty effect used.
        /// </summary>
        public const string EV_Audio_Microphone_Beauty = "EV_Audio_Microphone_Beauty";
        #endregion

        #region Export
        /// <summary>
        /// 打点采集播放位置设置过的情况下第一按键播放	
        /// </summary>
        public const string EV_Preview = "EV_Preview";

        /// <summary>
        /// Esc，+键播放	
        /// </summary>
        public const string EV_Preview_Exit = "EV_Preview_Exit";
        /// <summary>
        /// 播放速度
        /// </summary>
        public const string EV_Preview_Speed = "EV_Preview_Speed";
        /// <summary>
        /// 两条export	
        /// </summary>
        public const string EV_Export = "EV_Export";
        #endregion

        #region Setting_Typing_Zoom
        /// <summary>
        /// 打字镜头跳转	
        /// </summary>
        public const string Setting_Typing_Zoom = "Setting_Typing_Zoom";
        #endregion

        #region EV_Captions_Generate_Subtitle_List
        /// <summary>
        /// Subtitle list shown in the caption generator.
        /// </summary>
        public const string EV_Captions_Generate_Subtitle_List = "EV_Captions_Generate_Subtitle_List";
        /// <summary>
        /// Caption style switched.
        /// </summary>
        public const string EV_Captions_Style_Switch = "EV_Captions_Style_Switch";

        /// <summary>
        /// A caption line was added while editing.
        /// </summary>
        public const string EV_Captions_Edit_Add = "EV_Captions_Edit_Add";

        /// <summary>
        /// Caption lines were merged. It pairs with EV_Captions_Edit_Split.
        /// </summary>
        public const string EV_Captions_Edit_Merge = "EV_Captions_Edit_Merge";

        /// <summary>
        /// A line break was inserted into a caption.
        /// </summary>
        public const string EV_Captions_Edit_Line_Break = "EV_Captions_Edit_Line_Break";

        /// <summary>
        /// The add-caption control was shown.
        /// </summary>
        public const string EV_Captions_Show_Add = "EV_Captions_Show_Add";
        /// <summary>
        /// A caption was deleted.
        /// </summary>
        public const string EV_Captions_Delete = "EV_Captions_Delete";


        #endregion

        #region EV_Annotation_Callout_Adjust

        /// <summary>
        /// EV_Annotation_Callout_Adjust	
        /// </summary>
        public const string EV_Annotation_Callout_Adjust = "EV_Annotation_Callout_Adjust";

        #endregion

        #region EV_Camera_Beauty

        /// <summary>
        /// EV_Camera_Beauty	1
        /// </summary>
        public const string EV_Camera_Beauty = "EV_Camera_Beauty";
        #endregion

        /// <summary>
        /// A caption was split. It is the counterpart of EV_Captions_Edit_Merge.
        /// </summary>
        public const string EV_Captions_Edit_Split = "EV_Captions_Edit_Split";
    }

}
