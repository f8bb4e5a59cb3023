/*
 * Maps the Fonts table, one row per font: download links for the font file and three thumbnail
 * variants, an optional local file path, and a state number. The state and type fields take their
 * values from the FontState and FontType codes, with type stored as text.
 */
using SqlSugar;

namespace Service.Database.Entity
{
    [SugarTable("Fonts")]
    public class FontModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        public string name { get; set; }

        public string type { get; set; } // 映射到后端 FontType (0 System, 1 Cloud)

        public int size { get; set; }

        public string download_url { get; set; }

        public string description { get; set; }

        public string thumbnail_download_url { get; set; }

        public string thumbnail_hover_download_url { get; set; }

        public string thumbnail_check_download_url { get; set; }

        /// <summary>
        /// 存储于本地的路径（如果已经下载完毕）
        /// </summary>
        public string local_file_path { get; set; }

        /// <summary>
        /// 对应后端的 FontState 状态：Ready = 0, NotDownloaded = 1, Downloading = 2
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// IsIgnore keeps this flag out of the table, so it is never stored and reads back as
        /// false.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool is_system_font { get; set; }
    }
}
