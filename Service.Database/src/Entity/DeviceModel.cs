using SqlSugar;

namespace Service.Database.Entity
{
    /// <summary>
    /// Device frame entries. Every int dimension is a non-null column, so each insert writes a
    /// value, with 0 when the value is unset.
    /// </summary>
    public class DeviceModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 机型
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string phone_model { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string type { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string name { get; set; }
        /// <summary>
        /// 模型宽度
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int model_width { get; set; }
        /// <summary>
        /// 模型高度
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int model_height { get; set; }
        /// <summary>
        /// 原始宽度
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int original_width { get; set; }
        /// <summary>
        /// 原始高度
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int original_height { get; set; }
        /// <summary>
        /// 屏幕宽度
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int screen_width { get; set; }
        /// <summary>
        /// 屏幕高度
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int screen_height { get; set; }
        /// <summary>
        ///  圆角
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public int screen_roundness { get; set; }
        /// <summary>
        /// 设备颜色
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string color { get; set; }
        /// <summary>
        /// 设备颜色值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string color_value { get; set; }
        /// <summary>
        /// 设备渲染图下载地址
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string download_url { get; set; }
        /// <summary>
        /// 设备渲染图md5
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string md5 { get; set; }
        /// <summary>
        /// 描述信息
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string description { get; set; }

        /// <summary>
        /// 是否已经下载素材
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool IsDownLoad { get; set; }
    }
}
