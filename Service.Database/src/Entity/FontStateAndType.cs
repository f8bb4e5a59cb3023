/*
 * Numeric codes for a font's download state and its origin, used by FontModel's fields.
 */
using SqlSugar;

namespace Service.Database.Entity
{
    public enum FontState
    {
        Ready = 0,            // 准备就绪
        NotDownloaded = 1,    // 未下载
        Downloading = 2       // 下载中
    }

    public enum FontType
    {
        System = 0, // 系统字体
        Cloud = 1   // 云端字体
    }
}
