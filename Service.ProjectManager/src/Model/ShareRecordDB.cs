/*
 * Wraps a DbContext opened on a database file and keeps its schema in step with entity types
 * through SqlSugar. It can check whether a table exists, add entity columns that an existing table
 * lacks, and create the database and tables, optionally backing up the old tables first. Table
 * names are taken from the entity type's name.
 */
using Core.DB.DataAccessBase;
using SqlSugar;
using System;

namespace Service.ProjectManager.Model {
    internal class ShareRecordDB : DbContext {
        public ShareRecordDB(string dbPath, bool isReadOnly = false) : base(dbPath, isReadOnly) {
        }

        /// <summary>
        /// 检查表是否存在
        /// </summary>
        public bool CheckTable(Type type) {
            return Db.DbMaintenance.IsAnyTable(type.Name, false);

        }
        /// <summary>
        /// 检查所有的实体信息是否在数据库中已存在，如果不存在则进行数据库升级操作
        /// </summary>
        public void CheckColumn(Type type) {
            // If the type yields no entity info, nothing is changed.
            EntityInfo info = DbCreate.EntityMaintenance.GetEntityInfo(type);
            if (info != null) {
                foreach (var column in info.Columns) {
                    bool retIsAnyColumn = Db.DbMaintenance.IsAnyColumn(type.Name, column.DbColumnName, true);
                    // Only missing columns are added; a column that already exists keeps its
                    // stored type even if the entity's property type differs.
                    if (retIsAnyColumn == false) {
                        //数据库升级：添加新字段
                        var col = new DbColumnInfo {
                            DbColumnName = column.DbColumnName,
                            DataType = DbCreate.Ado.DbBind.GetDbTypeName(column.PropertyInfo.PropertyType.Name),
                            IsNullable = column.IsNullable,
                            DefaultValue = column.DefaultValue
                        };
                        DbCreate.DbMaintenance.AddColumn(type.Name, col);
                    }
                }
            }
        }

        /// <summary>
        /// 创建数据库&amp;表
        /// </summary>
        /// <param name="Backup">Backup true:标记修改以前的表为备份表（And Not Drop. 以后如果修改表的结构,将变更都无效,创建新表失败] </param>
        /// <param name="types">table type</param>
        /// <param name="StringDefaultLength">string column default length</param>
        public void CreateTable(bool Backup = false, int StringDefaultLength = 50, params Type[] types) {
            // Must be set before InitTables so that string columns with no explicit length get
            // this length, 50 by default.
            DbCreate.CodeFirst.SetStringDefaultLength(StringDefaultLength);
            DbCreate.DbMaintenance.CreateDatabase();

            if (Backup) {
                // A backup row limit of int.MaxValue keeps every row of the old table in its
                // backup.
                DbCreate.CodeFirst.BackupTable(int.MaxValue).InitTables(types);
            } else {
                DbCreate.CodeFirst.InitTables(types);
            }
        }
    }
}
