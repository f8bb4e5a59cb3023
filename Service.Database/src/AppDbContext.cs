/*
 * Wraps the SQLite client from the project database factory and, once at construction, moves
 * project rows from an older database file into the current one. The constructor stores the client
 * and then runs this migration, so Db is handed out only after the migration has finished or
 * failed with a trace warning. The file path is read from the connection string, and the older
 * path is derived from it by swapping a folder name. When the current file is missing, the old
 * file is copied into its place. When both files exist, the old rows are inserted into the current
 * table inside a transaction.
 */
using SqlSugar;
using System;
using System.Linq;
using Utilities.Extensions;

namespace Service.Database
{
    public class AppDbContext : IAppDbContext
    {
        private SqlSugarScope _Db;

        public AppDbContext(IProjectDbClient projectDb)
        {
            _Db = projectDb.Client;
            // Runs before any caller can reach Db. Failures in the copy and merge steps are only
            // traced, not thrown.
            InitializeDatabase();
        }

        public SqlSugarScope Db => _Db;
        private void InitializeDatabase()
        {
            // 获取当前正在使用的db文件路径,并替换为旧的
            string currentDbFilePath = string.Empty;
            // Set only when both files exist and their paths differ, so the copy branch and the
            // merge branch never both run.
            bool needMoveDB = false;

            if (Db.CurrentConnectionConfig.DbType == SqlSugar.DbType.Sqlite)
            {
                // Example: "DataSource=C:\data\FProject.db;Version=3" splits into two parts, and
                // the first part yields C:\data\FProject.db. For a non-SQLite connection the path
                // stays empty.
                string[] connectionPart = Db.CurrentConnectionConfig.ConnectionString.Split(';');
                foreach (var item in connectionPart)
                {
                    // 不区分大小写
                    if (item.Trim().StartsWith("DataSource=", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // 从 "DataSource=" 后面开始截取真实路径
                        currentDbFilePath = item.Substring("DataSource=".Length).Trim();
                        break;
                    }
                }
            }

            // The older path differs from the current one only by the folder name. If the current
            // path lacks "calriVio", both paths are equal and no merge takes place.
            string oldDbFilePath = currentDbFilePath.Replace("calriVio", "Callerix");

            // 当前数据库路径不存在，而旧数据库路径存在 -> 复制旧文件并删除
            if (!currentDbFilePath.IsExistsFile() && oldDbFilePath.IsExistsFile())
            {
                try
                {
                    // Overwrite is allowed because the current file was just found missing. The
                    // old file is deleted only after the copy succeeds.
                    System.IO.File.Copy(oldDbFilePath, currentDbFilePath, true);
                    System.IO.File.Delete(oldDbFilePath);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning("Copy Old ProjectDB Warning: " + ex);
                }
            }
            else if (currentDbFilePath.IsExistsFile() && oldDbFilePath.IsExistsFile() && oldDbFilePath != currentDbFilePath)
            {
                // Equal paths mean no folder swap took place. This check keeps the database from
                // merging into itself.
                needMoveDB = true;
            }

            // 移动旧库，并同步数据（若有）
            if (needMoveDB)
            {
                try
                {
                    // The transaction on the current database covers the inserts, so a failure in
                    // reading, inserting or deleting undoes them all.
                    Db.Ado.BeginTran();
                    SqlSugar.ConnectionConfig conFig = new SqlSugar.ConnectionConfig()
                    {
                        ConnectionString = "DataSource=" + oldDbFilePath,
                        DbType = SqlSugar.DbType.Sqlite,
                        IsAutoCloseConnection = true,
                    };
                    using (SqlSugarClient dbClient = new SqlSugarClient(conFig))
                    {
                        // Whether the old table has Z_OptionalTrackType decides how it is read.
                        // With the column, rows are read as ZProject. Without it, rows are read as
                        // ZProject_Old, which maps to the same table but omits that column.
                        if (dbClient.DbMaintenance.IsAnyColumn("ZProject", "Z_OptionalTrackType", true))
                        {
                            var oldDbData = dbClient.Queryable<Entity.ZProject>().ToList();
                            if (oldDbData.Any())
                            {
                                // Skipping id lets the current database assign fresh identity
                                // values, so old ids cannot clash with rows already there.
                                Db.Insertable(oldDbData).IgnoreColumns(p => p.id).ExecuteCommand();
                            }
                        }
                        else
                        {
                            var oldDbData = dbClient.Queryable<Entity.ZProject_Old>().ToList();
                            if (oldDbData.Any())
                            {
                                // Only the columns that ZProject_Old declares are written here.
                                Db.Insertable(oldDbData).IgnoreColumns(p => p.id).ExecuteCommand();
                            }
                        }
                    }

                    // The old file is deleted only after a successful merge. On failure the inserted
                    // rows are rolled back and the file stays, so the merge runs again on the next start.
                    System.IO.File.Delete(oldDbFilePath);
                    Db.Ado.CommitTran();
                }
                catch (Exception ex)
                {
                    // Undoes any rows inserted before the failure. The old file may still be in
                    // place, so the merge can be tried again.
                    Db.Ado.RollbackTran();
                    System.Diagnostics.Trace.TraceWarning("Move Old Project Warning:" + ex);
                }
            }
        }
    }
}
