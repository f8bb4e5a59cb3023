using SqlSugar;

namespace Service.Database.Entity
{
    /// <summary>
    /// Background material. Its size, length and date fields are int, so values above 2147483647 do
    /// not fit.
    /// </summary>
    public class BackgroundModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 唯一标识
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int uniqueId { get; set; }

        /// <summary>
        /// 类型
        /// video/image
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 支持的语言，多个语言用,分开，如：en-us,zh-cn
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string langs { get; set; }

        /// <summary>
        /// 素材版本
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string version { get; set; }

        /// <summary>
        /// 素材名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 素材大小
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int size { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int length { get; set; }
        /// <summary>
        /// 素材宽度
        /// </summary>
        public double width { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public int addDate { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public int updateDate { get; set; }

        /// <summary>
        /// 文件MD5
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string fileMD5 { get; set; }

        /// <summary>
        /// 文件下载地址
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string downloadUrl { get; set; }

        /// <summary>
        /// 素材文件地址
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string SourecImagePath { get; set; }

        /// <summary>
        /// 缩略图下载地址
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string thumbnailDownloadUrl { get; set; }

        /// <summary>
        /// 本地缩略图
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string thumbPath { get; set; }
        /// <summary>
        /// 描述信息
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string description { get; set; }

        /// <summary>
        /// 是否来自服务的数据
        /// 0：本地，1：线上
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int isFromService { get; set; }
    }
}
