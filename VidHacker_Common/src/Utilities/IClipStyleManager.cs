using VidHacker_Common.Model;

namespace VidHacker_Common.Utilities
{
    /// <summary>
    /// 剪辑时的样式管理。
    /// </summary>
    public interface IClipStyleManager
    {
       /// <summary>
       /// 映射样式
       /// </summary>
       /// <param name="annotationType">要映射的样式类型</param>
       /// <param name="style">样式数据</param>
        void MapStyle(string annotationType,ClipStyle style) ;

        /// <summary>
        /// 获取样式
        /// </summary>
        /// <param name="annotationType">要获取的样式</param>
        /// <param name="style">返回的样式</param>
        bool GetStyle(string annotationType,out ClipStyle style);
    }
}
