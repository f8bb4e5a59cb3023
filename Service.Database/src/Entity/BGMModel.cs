namespace Service.Database.Entity
{
    /// <summary>
    /// Music entries. The size, duration and date fields use long, unlike BackgroundModel, which
    /// uses int.
    /// </summary>
    public class BGMModel
    {
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 唯一标识
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = false)]
        public int uniqueId { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 支持的语言，多个语言用,分开，如：en-us,zh-cn
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string langs { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string version { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public long size { get; set; }

        /// <summary>
        /// 音乐时长
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public long duration { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public long addDate { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public long updateDate { get; set; }

        /// <summary>
        /// 文件MD5
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string fileMD5 { get; set; }

        /// <summary>
        /// 文件下载地址
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string downloadUrl { get; set; }

        /// <summary>
        /// 音乐文件地址
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string SourecFilePath { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string thumbPath { get; set; }
        /// <summary>
        /// 描述信息
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string description { get; set; }

        /// <summary>
        /// 是否来自服务的数据
        /// 0：本地，1：线上
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = false)]
        public int isFromService { get; set; }
    }
}
