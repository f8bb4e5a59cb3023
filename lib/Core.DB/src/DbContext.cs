using SqlSugar;

namespace Core.DB.DataAccessBase
{
    /// <summary>
    /// One SQLite file: Db reads and writes (read-only when asked), DbCreate changes the schema.
    /// </summary>
    public class DbContext
    {
        public DbContext(string dbPath, bool isReadOnly = false)
        {
            Db = new SqlSugarClient(Config(dbPath, isReadOnly));
            DbCreate = new SqlSugarClient(Config(dbPath, false));
        }

        public SqlSugarClient Db { get; }

        public SqlSugarClient DbCreate { get; }

        private static ConnectionConfig Config(string dbPath, bool isReadOnly) => new ConnectionConfig
        {
            ConnectionString = $"DataSource={dbPath}" + (isReadOnly ? ";Mode=ReadOnly" : ""),
            DbType = DbType.Sqlite,
            IsAutoCloseConnection = true,
            InitKeyType = InitKeyType.Attribute
        };
    }
}
