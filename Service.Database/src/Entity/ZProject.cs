/*
 * Holds two mappings of the ZProject table of project records. ZProject is the current shape, and
 * ZProject_Old is the same shape without Z_OptionalTrackType. Tables are created only from
 * ZProject. ZProject_Old lets rows be read from an older file whose table lacks that column, so
 * the query never names a column that doesn't exist.
 */
using SqlSugar;

namespace Service.Database.Entity
{
    public class ZProject
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 过程文件名称
        /// </summary>
        [SugarColumn( IsNullable = false)]
        public string Z_Filename { get; set; }
        /// <summary>
        /// 过程文件的缩略图，用于列表展示
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string Z_ThumbPath { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public long Z_CreateData { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public long Z_ModifyData { get; set; }
        /// <summary>
        /// 过程文件路径
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public string Z_FilePath { get; set; }
        //分享状态  0:不分享 1:分享
        [SugarColumn(IsNullable = false)]
        public int Z_IsShared { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ShareUrl { get; set; }

        [SugarColumn(IsNullable = false)]
        public int Z_IsDelete { get; set; }

        /// <summary>
        /// DefaultValue is the column default that SqlSugar writes into the table definition.
        /// Because the column is not nullable, inserts that leave it out depend on that default.
        /// </summary>
        [SugarColumn(IsNullable = false, DefaultValue = "shortcutKey")]
        public string Z_OptionalTrackType { get; set; }
    }

    /// <summary>
    /// SugarTable maps this class to the ZProject table. By its class name alone it would map to a
    /// table named ZProject_Old, which doesn't exist.
    /// </summary>
    [SugarTable("ZProject")]
    public class ZProject_Old
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 过程文件名称
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public string Z_Filename { get; set; }
        /// <summary>
        /// 过程文件的缩略图，用于列表展示
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string Z_ThumbPath { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public long Z_CreateData { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public long Z_ModifyData { get; set; }
        /// <summary>
        /// 过程文件路径
        /// </summary>
        [SugarColumn(IsNullable = false)]
        public string Z_FilePath { get; set; }

        [SugarColumn(IsNullable = false)]
        public int Z_IsShared { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ShareUrl { get; set; }

        [SugarColumn(IsNullable = false)]
        public int Z_IsDelete { get; set; }

    }
}
