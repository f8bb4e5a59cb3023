/*
 * Builds the one SQLite client for project data and keeps it usable when the file is unwritable,
 * locked or corrupt. The constructor resolves the path from configuration, repairs permissions,
 * moves to a timestamped copy if the file still can't be opened for writing, creates the client
 * and creates the tables. If any of these steps throws, a new temp-folder file is used instead. At
 * run time the error hook reads the SQLite error code and may copy the data or replace a corrupt
 * file, switching the live connection string and the configured path together.
 */
using Service.Database.Entity;
using SqlSugar;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using Utilities.Config;

namespace Service.Database
{
    /// <summary>
    /// Base type that carries only a virtual Client. On its own that property returns null, so
    /// users such as AppDbContext depend on the derived class overriding it.
    /// </summary>
    public class IProjectDbClient
    {
        public virtual SqlSugarScope Client { get; }
    }

    public class ProjectDbClient : IProjectDbClient
    {
        /// <summary>
        /// Assigned by SetupSqlSugarClient. If both the normal setup and the fallback setup fail,
        /// it stays null and Client returns null.
        /// </summary>
        private SqlSugarScope client;
        /// <summary>
        /// Counts lock errors (codes 5 and 6) that fall within one burst. It is reset when more
        /// than 10 seconds pass after the previous lock error, and again after the third lock error
        /// triggers a rebuild.
        /// </summary>
        private int _lockRetryCount = 0;
        /// <summary>
        /// MinValue makes the first lock error always start a fresh count.
        /// </summary>
        private DateTime _lastLockTime = DateTime.MinValue;

        public ProjectDbClient()
        {
            // The order matters. The path must be known before its permissions are checked, and
            // the client must exist before tables are created.
            try
            {
                // 1. 解析可用的数据库路径及确目录创建
                string dbPath = ResolveDatabasePath();

                // 2. 物理路径检测与修复（处理只读、锁定or无权限）
                dbPath = EnsureDatabaseWritable(dbPath);

                // 3. 初始化并配置 SqlSugar
                SetupSqlSugarClient(dbPath);

                // 4. 执行表结构初始化
                InitializeDatabase();
            }
            catch (Exception ex)
            {
                Trace.TraceError("ProjectDbClient 构造函数执行异常: " + ex.Message);
                // 终极 Fallback：如果发生任何未捕获的致命异常导致发建库和建表，
                // 尝试使用绝对不会报错的临时目录以彻底阻止前端报 sql not prepared 错误。
                try
                {
                    // Each fallback gets its own empty file because the name includes a new GUID.
                    // The configured path is not changed to this file.
                    string emergencyPath = Path.Combine(Path.GetTempPath(), $"FProject_Fallback_{Guid.NewGuid():N}.db");
                    SetupSqlSugarClient(emergencyPath);
                    InitializeDatabase();
                    Trace.TraceWarning("核心建库流程遭遇致命异常，已降级使用临时数据库以维持程序运行: " + emergencyPath);
                }
                catch (Exception e2)
                {
                    Trace.TraceError("临时数据库降级失败: " + e2.Message);
                    // 最坏情况：如果即使降级也失败，Client 属性会返回null，前端会获取到内部错误而不是sql not prepared
                }
            }
        }

        /// <summary>
        /// 获取数据库文件路径，优先读取配置的路径，否则使用应用程序数据文件夹下的默认路径
        /// </summary>
        /// <returns>数据库文件路径</returns>
        private string ResolveDatabasePath()
        {
            // The database path lives under this config node. HandleDatabaseError and the
            // path-switching methods read and write the same node.
            string dbPath = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.appConfig, CSecondNodeKey.Log);
            string appDir = Utilities.AppTool.ApplicationTool.GetAppConfigSaveFolderPath();

            // 确保目录存在
            if (!Directory.Exists(appDir))
            {
                Directory.CreateDirectory(appDir);
            }

            // On a first run with no value, the default FProject.db in the app config folder is
            // used and saved back. A configured path is returned as is.
            if (string.IsNullOrEmpty(dbPath))
            {
                dbPath = Path.Combine(appDir, "FProject.db");
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.appConfig, CSecondNodeKey.Log, dbPath, true);
            }
            return dbPath;
        }
        /// <summary>
        /// 配置 SqlSugar 客户端并注册错误处理事件
        /// </summary>
        /// <param name="dbPath">数据库文件路径</param>
        private void SetupSqlSugarClient(string dbPath)
        {
            // InitKeyType.Attribute takes primary keys and identity columns from the SugarColumn
            // attributes on the entities.
            client = new SqlSugarScope(new ConnectionConfig
            {
                ConnectionString = $"DataSource={dbPath}",
                DbType = SqlSugar.DbType.Sqlite,
                IsAutoCloseConnection = true,
                InitKeyType = InitKeyType.Attribute
            });

            Trace.TraceInformation("Current Used DbInf:" + dbPath);

            // Sends every SQL error to HandleDatabaseError, which may switch this same client to
            // another file.
            client.Aop.OnError = HandleDatabaseError;
        }

        /// <summary>
        /// 处理 SqlSugar 运行时捕获的数据库错误
        /// </summary>
        /// <param name="exp">异常信息对象</param>
        private void HandleDatabaseError(SqlSugarException exp)
        {
            string sql = exp.Sql;
            string msg = exp.Message;
            Trace.TraceError("Create Error : SQL: " + sql + "\nError: " + msg);

            // 1. 使用反射获取底层 SQLite 错误码，提高对不同程序集的兼容性
            var innerException = exp.InnerException ?? exp;
            bool isPermissionError = false;
            bool isCorruptError = false;

            // 通过反射获取 SQLiteException 的内部 ErrorCode 属性 (不依赖具体 System.Data.SQLite 类库版本)
            string errorCodeStr = null;
            if (innerException != null)
            {
                // 兼容不同 ADO.NET Provider (如 System.Data.SQLite, Microsoft.Data.Sqlite)
                var prop = innerException.GetType().GetProperty("SqliteErrorCode") ?? innerException.GetType().GetProperty("ErrorCode");
                if (prop != null)
                {
                    errorCodeStr = prop.GetValue(innerException)?.ToString();
                }
            }

            // 2. 根据错误码修正判断逻辑
            if (errorCodeStr == "5" || errorCodeStr == "6")
            {
                // Error 5: SQLITE_BUSY (database is locked)
                // Error 6: SQLITE_LOCKED (database table is locked)
                // 不应立刻重建 DB，而是应当增加重试锁机制或等待
                if ((DateTime.Now - _lastLockTime).TotalSeconds > 10)
                {
                    _lockRetryCount = 0; // 超过10秒算作不同的操作序列，重置计数
                }

                // The 10-second window is measured from the previous lock error. Example: errors
                // at 0 s, 4 s and 9 s count 1, 2 and 3, and the third triggers a rebuild. If there
                // were a 12-second gap before the second error, the count would restart at 1.
                _lockRetryCount++;
                _lastLockTime = DateTime.Now;

                if (_lockRetryCount >= 3)
                {
                    // The third lock error in a burst is handled like a permission failure, so it
                    // takes the copy-and-switch path below.
                    isPermissionError = true;
                    Trace.TraceWarning("数据库写入锁连续占用已达到 3 次，将强制物理重建数据库副本解开死锁！");
                    _lockRetryCount = 0; // 执行以后再重置
                }
                else
                {
                    // 第 3 次以内发生锁占用，不重建库，直接走通用报错/让程序继续操作
                    Trace.TraceWarning($"数据库当前写入锁被占用 (ErrorCode: {errorCodeStr})，已拦截 ({_lockRetryCount}/3)，暂时挂起不重建。");
                    // Leaves the connection and the configuration unchanged and lets the failed
                    // operation surface to its caller.
                    return;
                }
            }
            else if (errorCodeStr == "14")
            {
                // Error 14: SQLITE_CANTOPEN (unable to open database file, 通常是无权/目录不可创)
                isPermissionError = true;
            }
            else if (errorCodeStr == "11" || errorCodeStr == "26")
            {
                // Error 11: SQLITE_CORRUPT (database disk image is malformed)
                // Error 26: SQLITE_NOTADB (file is not a database)
                isCorruptError = true;
            }

            // 动态获取当前最新的配置路径，防止和静态构造的路径冲突
            string currentDbPath = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.appConfig, CSecondNodeKey.Log);

            if (isPermissionError)
            {
                // 生成带时间戳的新数据库文件并尽可能同步旧数据，随后切换连接
                string newDbPath = CreateNewDatabaseAndSync(currentDbPath);
                // CreateNewDatabaseAndSync returns its input on failure, so equal paths mean
                // nothing changed.
                if (newDbPath != currentDbPath)
                {
                    // Changing the connection string of the live client redirects later
                    // operations. The configuration was already updated inside
                    // CreateNewDatabaseAndSync, so the two stay in step.
                    client.CurrentConnectionConfig.ConnectionString = $"DataSource={newDbPath}";
                    Trace.TraceInformation("检测到数据库无权限或被持续占用锁定(" + errorCodeStr + ")，已自动同步并切换至新数据库: " + newDbPath);
                }
            }
            else if (isCorruptError)
            {
                // 损坏：直接放弃旧库数据，生成干净空库继续跑，而不是执行不完整的同步并直接暴露给客户运行时报错
                string newDbPath = CreateFreshDatabase(currentDbPath);
                bool switchedDb = newDbPath != currentDbPath;
                if (switchedDb)
                {
                    client.CurrentConnectionConfig.ConnectionString = $"DataSource={newDbPath}";
                    Trace.TraceInformation("检测到数据库损坏(" + errorCodeStr + ")，已放弃旧数据并切换至全新的空数据库: " + newDbPath);
                }
                // Tables are rebuilt in two cases: the client moved to a new file, or the corrupt
                // file was renamed away and the same path is now empty. If CreateFreshDatabase
                // failed with the file still present, nothing is rebuilt.
                if (switchedDb || !File.Exists(currentDbPath))
                {
                    try
                    {
                        InitializeDatabase();
                    }
                    catch (Exception initEx)
                    {
                        Trace.TraceError("空数据库建表失败: " + initEx.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 初始化数据库，检查并创建所需的表
        /// </summary>
        private void InitializeDatabase()
        {
            // Sleeps come after attempts 1 to 3, so the wrapped exception reaches the caller after
            // about 1.5 s of waiting plus the time of each attempt.
            int maxRetries = 4;
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    // Creates tables for these five entities. ZProject_Old is not among them, so
                    // only the current ZProject shape is defined here.
                    client.CodeFirst.InitTables(
                        typeof(ZProject),
                        typeof(BackgroundModel),
                        typeof(DeviceModel),
                        typeof(Entity.FontModel),
                        typeof(Entity.BGMModel));
                    break; // 成功则跳出循环
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"InitTables Exception (尝试 {attempt}/{maxRetries}): {ex.Message}");
                    if (attempt == maxRetries)
                    {
                        // 所有重试都失败后抛出异常，让外部的兜底逻辑 (Fallback) 接管
                        throw new Exception("数据库表初始化彻底失败", ex);
                    }
                    else
                    {
                        // Blocks the calling thread, which is the error hook's thread when this
                        // runs from HandleDatabaseError.
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
        }
        /// <summary>
        /// 创建新的空数据库 (用于原数据库损坏时)
        /// </summary>
        /// <param name="dbPath">原数据库路径</param>
        /// <returns>可用的备用数据库路径</returns>
        private string CreateFreshDatabase(string dbPath)
        {
            try
            {
                string directory = Path.GetDirectoryName(dbPath);
                string fileName = Path.GetFileNameWithoutExtension(dbPath);
                string extension = Path.GetExtension(dbPath);

                // 如果文件存在，先尝试将其移走（重命名损坏文件为 .bak 防止误用）
                if (File.Exists(dbPath))
                {
                    try
                    {
                        string badBackup = Path.Combine(directory, $"{fileName}_corrupt_{DateTime.Now:yyyyMMddHHmmss}.bak");
                        // After the rename the original path is free, and the caller rebuilds
                        // tables there.
                        File.Move(dbPath, badBackup);
                        Trace.TraceWarning("已将损坏的数据库备份至: " + badBackup);
                        // 移走结构正常，返回原地址即可开始在空白状况建表
                        return dbPath;
                    }
                    catch (Exception moveEx)
                    {
                        Trace.TraceError("备份损坏数据库失败(可能是被锁定): " + moveEx.Message);
                    }
                }

                // 如果因为文件锁无法移动，产生新的文件名作为空库
                string newDbPath = Path.Combine(directory, $"{fileName}_{DateTime.Now:yyyyMMddHHmmss}{extension}");

                // 重要：更新配置中的Db路径为新路径
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.appConfig, CSecondNodeKey.Log, newDbPath, true);

                // Reached when the file was missing or could not be renamed. The file at this name
                // is not created here, and the configuration already points to it.
                return newDbPath;
            }
            catch (Exception ex)
            {
                Trace.TraceError("处理损坏的数据库时失败: " + ex.Message);
                // On failure the original path is returned, which callers treat as no switch.
                return dbPath;
            }
        }
        /// <summary>
        /// 尝试直接修复文件权限，而不通过外部进程执行命令行
        /// </summary>
        private void FixFileSystemPermissions(string path, bool isDirectory)
        {
            // Paths that don't exist are skipped, so the -wal, -shm and -journal calls do nothing
            // when those files are absent.
            if (string.IsNullOrWhiteSpace(path)) return;
            if (isDirectory && !Directory.Exists(path)) return;
            if (!isDirectory && !File.Exists(path)) return;

            try
            {
                // 1. 清除只读属性
                FileAttributes attributes = File.GetAttributes(path);
                // A read-only attribute blocks writing even when the ACL allows it, so it is
                // cleared before the ACL is changed.
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
                }

                // 2. 尝试重置/恢复权限ACL，以免出现无法写入的情况
                // 这里是移除可能存在的拒绝权限，或者添加当前用户的完全控制权限的简单处理
                FileSystemSecurity security;
                if (isDirectory)
                    security = new DirectoryInfo(path).GetAccessControl();
                else
                    security = new FileInfo(path).GetAccessControl();

                // 禁用ACL继承，并保留已继承的规则
                security.SetAccessRuleProtection(true, true);

                // 移除基于 Deny 的权限 (危险操作，仅用于紧急重置)
                var rules = security.GetAccessRules(true, true, typeof(SecurityIdentifier));
                // Just before this, inheritance is turned off and the inherited rules are kept as
                // explicit copies. Every Deny rule listed by SID is then removed from the
                // in-memory security object.
                foreach (FileSystemAccessRule rule in rules)
                {
                    if (rule.AccessControlType == AccessControlType.Deny)
                    {
                        security.RemoveAccessRule(rule);
                    }
                }

                // 理想的使用本地账户的完全控制权限
                SecurityIdentifier currentUser = WindowsIdentity.GetCurrent().User;
                if (currentUser != null)
                {
                    // A directory passes full control on to the folders and files inside it. A
                    // file takes no inheritance flags.
                    InheritanceFlags inheritanceFlags = isDirectory
                        ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit
                        : InheritanceFlags.None;

                    var rule = new FileSystemAccessRule(
                        currentUser,
                        FileSystemRights.FullControl,
                        inheritanceFlags,
                        PropagationFlags.None,
                        AccessControlType.Allow);

                    security.AddAccessRule(rule);
                }

                // Nothing reaches disk until this write. The cast matches the type the object was
                // read as.
                if (isDirectory)
                    new DirectoryInfo(path).SetAccessControl((DirectorySecurity)security);
                else
                    new FileInfo(path).SetAccessControl((FileSecurity)security);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"修复 {(isDirectory ? "目录" : "文件")} {path} 权限失败: {ex.Message}");
            }
        }

        private string EnsureDatabaseWritable(string dbPath)
        {
            // The directory is repaired first so that a missing database file can be created in
            // it.
            string directory = Path.GetDirectoryName(dbPath);
            // 先修复目录权限
            FixFileSystemPermissions(directory, isDirectory: true);

            // A missing file has nothing to test, so the path goes straight on to client setup.
            if (!File.Exists(dbPath))
            {
                // 文件如果不存在，应该没有锁定和权限问题了，也可以直接返回
                return dbPath;
            }

            // 尝试写入权限，尝试打开文件
            if (HasWritePermission(dbPath))
            {
                return dbPath; // 有权限，直接使用
            }
            else
            {
                // 没有权限尝试修改进行相关的相关权限
                FixFileSystemPermissions(dbPath, isDirectory: false);
                // 同时也修复下可能存在的未释放的 WAL 和 SHM 文件
                FixFileSystemPermissions(dbPath + "-wal", isDirectory: false);
                // SQLite writes through these companion files too, so they need the same repair as
                // the main file.
                FixFileSystemPermissions(dbPath + "-shm", isDirectory: false);
                FixFileSystemPermissions(dbPath + "-journal", isDirectory: false);

                // 再次检查是否可写入
                if (HasWritePermission(dbPath))
                {
                    // Writable after repair, so the original path and its data are kept.
                    return dbPath;
                }

                // 修复权限后依然被死锁或没权限，且难以通过静态连接复制文件时， 采用`备用数据库` 的策略，转向新名文件。
                return CreateNewDatabaseAndSync(dbPath);
            }
        }
        /// <summary>
        /// 判断是否具有写权限
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool HasWritePermission(string filePath)
        {
            try
            {
                // 测试以 ReadWrite 拿下文件句柄，允许共享让其他正常连接可并发
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // FileMode.Open and ReadWrite succeed only if the file exists and can be
                    // written. FileShare.ReadWrite allows the probe while other connections share
                    // the file, so only exclusive locks or denied access fail it.
                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                // Any other failure, such as a sharing violation, also counts as not writable.
                // That leads EnsureDatabaseWritable into repair and then into the copy fallback.
                return false;
            }
        }

        /// <summary>
        /// 创建全新的数据库，并尽可能保留原数据库数据
        /// </summary>
        /// <param name="dbPath">数据库路径</param>
        /// <returns>新数据库路径</returns>
        private string CreateNewDatabaseAndSync(string dbPath)
        {
            try
            {
                string directory = Path.GetDirectoryName(dbPath);
                string fileName = Path.GetFileNameWithoutExtension(dbPath);
                string extension = Path.GetExtension(dbPath);

                // 使用带时间戳的文件名，保证目标文件不与旧文件冲突
                string newDbPath = Path.Combine(directory, $"{fileName}_{DateTime.Now:yyyyMMddHHmmss}{extension}");

                // 尝试复制原数据文件；复制失败时直接使用新文件名，由后续建表流程生成空库
                if (File.Exists(dbPath))
                {
                    try
                    {
                        // The target name is timestamped to the second, so a second switch in the
                        // same second produces the same name. Overwrite lets the copy succeed in
                        // that case.
                        File.Copy(dbPath, newDbPath, true);
                    }
                    catch (Exception copyEx)
                    {
                        Trace.TraceError("复制数据库失败(可能被完全锁定)，将直接创建空库: " + copyEx.Message);
                    }
                }

                // 若复制成功，清除新文件的只读属性
                if (File.Exists(newDbPath))
                {
                    // Clears a read-only attribute on the new file. When the copy failed, no file
                    // exists and this step is skipped.
                    FileAttributes attributes = File.GetAttributes(newDbPath);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(newDbPath, attributes & ~FileAttributes.ReadOnly);
                    }
                }

                // 将配置中的数据库路径切换为新路径
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.appConfig, CSecondNodeKey.Log, newDbPath, true);

                // The configuration already points to this path. When the copy failed, the file
                // does not exist yet.
                return newDbPath;
            }
            catch (Exception ex)
            {
                Trace.TraceError("同步数据到新数据库整体失败: " + ex.Message);
                // On failure EnsureDatabaseWritable keeps the original path and
                // HandleDatabaseError leaves the connection as is.
                return dbPath;
            }
        }

        /// <summary>
        /// Returns null until SetupSqlSugarClient succeeds. After a run-time switch it is still the
        /// same client object, now with a changed connection string.
        /// </summary>
        public override SqlSugarScope Client { get => client; }
    }
}
