/*
 * Central table of label strings for tracing events: plain words such as "Pause" or "copy_link",
 * and templates with {0} or {1} placeholders like "Switch:{0}" that a caller fills in before
 * sending. Nearly every entry is a const; only the four result_* entries are static fields, built
 * when the class is first used by handing "Result:{0}" and a result word to the Format extension.
 * Several pairs differ only in letter case or by a suffix and write different text, so pick an
 * entry by the exact text the receiving side expects, not by its name alone.
 */
using Utilities.Extensions;

namespace Project.Structure.SEnum
{
    public static class TracingLabelForGA4
    {
        #region 通用
        /// <summary>
        /// Shortest template; filled with "3" it reads "R:3".
        /// </summary>
        public const string R = "R:{0}";
        public const string result = "Result:{0}";
        /// <summary>
        /// The words formatted in are const, so they are fixed at compile time and these fields
        /// don't depend on where the result words are declared in the class.
        /// </summary>
        public static string result_failed = "Result:{0}".Format(TracingLabelForGA4.failed);
        public static string result_successful = "Result:{0}".Format(TracingLabelForGA4.successful);
        public static string result_successfully = "Result:{0}".Format(TracingLabelForGA4.successfully);
        public static string result_cancel = "Result:{0}".Format(TracingLabelForGA4.Cancel);


        /// <summary>
        /// Format carries a placeholder, while lowercase format is the bare word "format" with
        /// none.
        /// </summary>
        public const string Format = "Format:{0}";
        public const string format = "format";
        public const string uid = "uid:{0}";

        /// <summary>
        /// Way and way differ only in the case of the key they write: "Way:" versus "way:".
        /// </summary>
        public const string Way = "Way:{0}";
        public const string way = "way:{0}";


        /// <summary>
        /// Two-field template; filled with "On" and "Hotkey" it gives "Switch:On;Way:Hotkey;", each
        /// field ending in its own semicolon, and the arguments must come in this order.
        /// </summary>
        public const string Switch_Way = "Switch:{0};Way:{1};"; //试过好几个分号都不行  后台不识别，
        public const string Number = "Number:{0}";


        public const string Where = "Where:{0}";
        public const string Switch_Language = "Switch:{0};Language:{1};";

        /// <summary>
        /// The key written is "re", while resolution1 writes "res" and Resolution writes
        /// "Resolution"; the three are not interchangeable.
        /// </summary>
        public const string resolution = "re:{0}";
        public const string resolution1 = "res:{0}";
        /// <summary>
        /// The key written is "ar", not the field name.
        /// </summary>
        public const string area = "ar:{0}";

        public const string Time = "Time:{0}";

        public const string size = "size:{0}";

        public const string upload = "upload:{0}";

        public const string camera_effect = "camera_effect:{0}";
        public const string ai = "ai:{0}";
        public const string filter = "filter:{0}";
        public const string background = "background:{0}";
        public const string frame = "frame:{0}";
        public const string action = "action:{0}";
        public const string cam_shape = "shape:{0}";
        /// <summary>
        /// Holds no key, only a colon and a placeholder, so a caller must put the key text in front
        /// of it.
        /// </summary>
        public const string formatm = ":{0}";

        public const string Microphone = "Microphone:{0}";
        /// <summary>
        /// The key contains a space: "System Sound:".
        /// </summary>
        public const string SystemSound = "System Sound:{0}";

        public const string Resolution = "Resolution:{0}";

        public const string Name = "Name:{0}"; // 名称（野蛮资源发展后）
        public const string AppName = "AppName:{0}"; // 应用名
        public const string Select = "Select:{0}";
        #endregion


        #region Result
        /// <summary>
        /// Result words; successful and successfully are distinct values, and changing one also
        /// changes the result_* field built from it.
        /// </summary>
        public const string successful = "Successful";
        public const string successfully = "Successfully";
        public const string failed = "Failed";

        #endregion

        #region Draw tool

        /// <summary>
        /// Draw tool entries are plain words with no placeholder, unlike the key templates above.
        /// </summary>
        public const string brush = "brush";


        public const string text = "text";

        public const string shape = "shape";

        public const string number = "number";

        public const string stylus = "stylus";

        public const string mouse_effects = "mouse_effects";

        public const string stickers = "stickers";

        public const string input = "input";

        public const string undo = "undo";

        public const string redo = "redo";

        public const string clear_all = "clear_all";

        public const string hide_toolbar = "hide_toolbar";

        public const string launch_app = "launch_app";

        public const string close_app = "close_app";
        #endregion


        #region screenshot

        public const string local = "local";
        /// <summary>
        /// type writes a lowercase key and Type an uppercase one.
        /// </summary>
        public const string type = "type:{0}";

        public const string Type = "Type:{0}";

        public const string Delete = "Delete";

        #endregion


        #region save to cloud

        public const string save = "save:{0}";
        /// <summary>
        /// Leading underscore because public and private are C# keywords and can't be field names
        /// without escaping.
        /// </summary>
        public const string _public = "public:{0}";
        public const string password = "password:{0}";
        public const string _private = "private:{0}";
        public const string access = "access:{0}";
        public const string to_be = "to_be";
        public const string uploaded = "uploaded";
        public const string cloud = "cloud";
        public const string visit = "visit";



        public const string record = "record";
        public const string public_share = "public_share:{0}";
        public const string copy_link = "copy_link";

        public const string copy_embed_code = "copy_embed_code";
        public const string paste = "paste";
        #endregion


        public const string drag = "drag";


        public const string click = "click";

        /// <summary>
        /// Click is the template "Click:{0}", while click above is the bare word.
        /// </summary>
        public const string Click = "Click:{0}";

        public const string Discard = "Discard";

        public const string Close = "Close";

        #region Edit

        /// <summary>
        /// A trailing F or M marks the template form of a word: Camera is the bare word and CameraF
        /// is "Camera:{0}"; SystemM, MaskM, AvatarM and TextF follow the same pattern.
        /// </summary>
        public const string Camera = "Camera";

        public const string CameraF = "Camera:{0}";

        public const string Audio = "Audio";

        public const string Voideo = "Voideo";


        /// <summary>
        /// Underscore needed because the name Microphone is already taken by the "Microphone:{0}"
        /// template.
        /// </summary>
        public const string _Microphone = "Microphone";

        public const string System = "System";

        public const string SystemM = "System:{0}";

        public const string Model = "Model:{0}";

        #endregion


        #region Preview
        /// <summary>
        /// result_cancel is built from this word, so its text follows any change here.
        /// </summary>
        public const string Cancel = "Cancel";

        #endregion


        #region User Setting
        public const string Button = "Button"; //切换时的载体是FA2的按钮

        public const string Hotkey = "Hotkey";

        public const string On = "On";


        public const string Off = "Off";

        public const string Slow = "Slow";


        public const string Mellow = "Mellow";
        public const string Quick = "Quick";

        public const string Rapid = "Rapid";

        public const string Reset = "Reset";

        public const string Expand = "Expand";

        public const string Collapse = "Collapse";

        public const string Open = "Open";


        public const string Tension = "Tension";
        public const string Friction = "Friction";
        public const string Mass = "Mass";
        #endregion

        /// <summary>
        /// Action writes "Action:" and action above writes "action:".
        /// </summary>
        public const string Action = "Action:{0}";

        public const string Switch = "Switch:{0}";




        public const string OK = "OK";

        public const string Full = "Full";

        public const string Full_Screen = "Full_Screen";

        public const string Window = "Window";

        public const string Device = "Device";

        public const string Custom = "Custom";

        public const string History = "History";

        #region Detail Window
        public const string Quit = "Quit";

        public const string Pause = "Pause";

        public const string Resume = "Resume";

        public const string Stop = "Stop";

        public const string Edit = "Edit";

        public const string Preview = "Preview";

        public const string NO = "NO";

        public const string Yes = "Yes";

        public const string Retry = "Retry";

        public const string Continue = "Continue";

        #endregion
        /// <summary>
        /// Fields come in the order Type then Switch, and the arguments must match that order.
        /// </summary>
        public const string Type_Switch = "Type:{0};Switch:{1};";

        #region tts 名称标签

        public const string Speak = "Speak:{0}";
        public const string Speak_Style = "Speak Style:{0}";
        public const string C = "C:{0}";
        public const string S = "S:{0}";
        public const string O = "O:{0}";
        public const string Play = "Play";
        public const string Rec = "Rec";
        public const string Main = "Main";
        public const string Low = "Low";
        public const string Else = "Else";
        public const string Style = "Style:{0}";
        public const string Text = "Text";
        public const string TextF = "Text:{0}";
        public const string Status = "Status:{0}";
        public const string Rate = "Rate:{0}";
        public const string Method = "Method:{0}";
        public const string fullscreen = "fullscreen";
        public const string hide = "hide";
        public const string deaufult = "deaufult";
        public const string custom = "custom";

        public const string TP = "TP:{0}";
        public const string ML = "ML:{0}";
        public const string MS = "MS:{0}";
        public const string reason = "reason:{0}";
        public const string Reason = "Reason:{0}";

        public const string unknown = "unknown";


        public const string time = "time:{0}";

        public const string write = "write";
        #endregion


        #region  录制弹窗
        public const string no_disk = "no_disk";

        public const string no_display = "no_display";

        public const string no_micophone = "no_micophone";

        public const string no_camera = "no_camera";

        #endregion

        #region 遮罩形状 遮罩大小

        public const string Mask = "Mask";

        public const string MaskM = "Mask:{0}";

        public const string Spot = "Spot";

        public const string SizeM = "Size:{0}";


        #endregion


        #region 设置界面

        /// <summary>
        /// Unlike the other single-field templates, this one ends with a semicolon.
        /// </summary>
        public const string Value = "Value:{0};";

        public const string TaskBarM = "TaskBar:{0}";
        public const string IconM = "Icon:{0}";
        public const string ZoomM = "Zoom:{0}";

        #endregion


        #region 摄像头头像 摄像头效果 摄像头模型
        public const string Avatar = "Avatar";
        public const string AvatarM = "Avatar:{0}";
        public const string Canvas = "Canvas";

        #endregion

        public const string Share = "Share";

        public const string Ca_Res = "Ca_Res:{0}";
        /// <summary>
        /// Two-field templates in the same Key:{0};Key:{1}; shape as Switch_Way.
        /// </summary>
        public const string Apply_Speed = "Apply:{0};Speed:{1};";
        public const string Where_Name = "Where:{0};Name:{1};";
        public const string IsEqual_Time = "IsEqual:{0};Time:{1};";

        


    }
}
