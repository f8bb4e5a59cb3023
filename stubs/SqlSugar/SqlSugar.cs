// Stand-in for the SqlSugar ORM (not served): the members the database, project, background and font
// services call, over the served Microsoft.Data.Sqlite. Tables and columns come from the entity
// classes and their SugarTable/SugarColumn attributes. Where/SetColumns lambdas become SQL for the
// shapes those callers write (a member compared with a value, &&, ||, !, ToLower(), Equals());
// every value goes as a parameter. Each command opens its own connection unless Ado.BeginTran
// started a transaction in the same async flow, as SqlSugarScope does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlSugar
{
    public enum DbType { Sqlite }
    public enum InitKeyType { Attribute }
    public enum OrderByType { Asc, Desc }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
        public InitKeyType InitKeyType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName) { TableName = tableName; }
        public string TableName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIgnore { get; set; }
        public string DefaultValue { get; set; }
    }

    public class SqlSugarException : Exception
    {
        public SqlSugarException(string message, string sql, Exception inner) : base(message, inner) { Sql = sql; }
        public string Sql { get; }
    }

    public class AopProvider
    {
        public Action<SqlSugarException> OnError { get; set; }
    }

    public class EntityColumnInfo
    {
        public PropertyInfo PropertyInfo { get; set; }
        public string DbColumnName { get; set; }
        public bool IsPrimarykey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsNullable { get; set; }
        public string DefaultValue { get; set; }
    }

    public class EntityInfo
    {
        public string DbTableName { get; set; }
        public List<EntityColumnInfo> Columns { get; set; }
    }

    public class DbColumnInfo
    {
        public string DbColumnName { get; set; }
        public string DataType { get; set; }
        public bool IsNullable { get; set; }
        public string DefaultValue { get; set; }
    }

    public class EntityMaintenance
    {
        /// <summary>
        /// A property without SugarColumn is a nullable column; IsIgnore keeps it out of the table.
        /// </summary>
        public EntityInfo GetEntityInfo(Type type) => new EntityInfo
        {
            DbTableName = type.GetCustomAttribute<SugarTable>()?.TableName ?? type.Name,
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (p, a: p.GetCustomAttribute<SugarColumn>()))
                .Where(x => x.p.CanWrite && x.a?.IsIgnore != true)
                .Select(x => new EntityColumnInfo
                {
                    PropertyInfo = x.p, DbColumnName = x.p.Name, IsPrimarykey = x.a?.IsPrimaryKey == true,
                    IsIdentity = x.a?.IsIdentity == true, IsNullable = x.a == null || x.a.IsNullable, DefaultValue = x.a?.DefaultValue
                }).ToList()
        };
    }

    public class DbBindProvider
    {
        public string GetDbTypeName(string csharpTypeName) => csharpTypeName switch
        {
            "Int16" or "Int32" or "Int64" or "Boolean" or "Byte" => "integer",
            "Single" or "Double" or "Decimal" => "real",
            "Byte[]" => "blob",
            _ => "text"
        };
    }

    public class AdoProvider
    {
        private readonly SqlSugarClient db;
        private readonly AsyncLocal<SqliteTransaction> tran = new AsyncLocal<SqliteTransaction>();

        internal AdoProvider(SqlSugarClient db) { this.db = db; }

        public DbBindProvider DbBind { get; } = new DbBindProvider();

        public void BeginTran()
        {
            tran.Value = Run("", new List<object>(), c => c.Connection.BeginTransaction(), keepOpen: true);
        }

        public void CommitTran() => End(t => t.Commit());

        public void RollbackTran() => End(t => t.Rollback());

        private void End(Action<SqliteTransaction> action)
        {
            var t = tran.Value;
            if (t == null) return;
            tran.Value = null;
            var connection = t.Connection;
            try { action(t); }
            finally { t.Dispose(); connection.Dispose(); }
        }

        /// <summary>
        /// Runs sql with ps bound as @p0, @p1…; a failure goes to Aop.OnError and is thrown as SqlSugarException.
        /// </summary>
        internal T Run<T>(string sql, IList<object> ps, Func<SqliteCommand, T> work, bool keepOpen = false)
        {
            var t = tran.Value;
            SqliteConnection connection = t?.Connection;
            try
            {
                if (connection == null)
                {
                    // Unpooled, so the file is closed after each command and may be moved, copied or deleted.
                    connection = new SqliteConnection(new SqliteConnectionStringBuilder(db.CurrentConnectionConfig.ConnectionString) { Pooling = false }.ToString());
                    connection.Open();
                }
                using var cmd = connection.CreateCommand();
                cmd.CommandText = sql;
                cmd.Transaction = t;
                for (int i = 0; i < ps.Count; i++) cmd.Parameters.AddWithValue("@p" + i, ps[i] ?? DBNull.Value);
                return work(cmd);
            }
            catch (Exception e)
            {
                if (keepOpen && t == null) connection?.Dispose();
                var error = new SqlSugarException(e.Message, sql, e);
                db.Aop.OnError?.Invoke(error);
                throw error;
            }
            finally
            {
                if (t == null && !keepOpen) connection?.Dispose();
            }
        }

        internal List<T> Read<T>(string sql, IList<object> ps, EntityInfo info) where T : new() => Run(sql, ps, cmd =>
        {
            var list = new List<T>();
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                var item = new T();
                for (int i = 0; i < info.Columns.Count; i++)
                {
                    var value = reader.GetValue(i);
                    if (value is DBNull) continue;
                    var p = info.Columns[i].PropertyInfo;
                    p.SetValue(item, Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType, CultureInfo.InvariantCulture));
                }
                list.Add(item);
            }
            return list;
        });
    }

    public class CodeFirstProvider
    {
        private readonly SqlSugarClient db;
        private int stringLength;
        private int? backupRows;

        internal CodeFirstProvider(SqlSugarClient db) { this.db = db; }

        public CodeFirstProvider SetStringDefaultLength(int length) { stringLength = length; return this; }

        /// <summary>
        /// The next InitTables copies a table it has to change into TABLE_yyyyMMddHHmmss first.
        /// </summary>
        public CodeFirstProvider BackupTable(int maxBackupDataRows = int.MaxValue) { backupRows = maxBackupDataRows; return this; }

        /// <summary>
        /// Creates missing tables and adds missing columns; existing columns are left as they are.
        /// </summary>
        public void InitTables(params Type[] types)
        {
            foreach (var type in types)
            {
                var info = db.EntityMaintenance.GetEntityInfo(type);
                string table = Sql.Q(info.DbTableName);
                if (!db.DbMaintenance.IsAnyTable(info.DbTableName, false))
                {
                    var defs = info.Columns.Select(c => c.IsIdentity ? Sql.Q(c.DbColumnName) + " integer PRIMARY KEY AUTOINCREMENT"
                        : $"{Sql.Q(c.DbColumnName)} {TypeOf(c)}{(c.IsPrimarykey ? " PRIMARY KEY" : "")}{Sql.Tail(c.IsNullable, c.DefaultValue)}");
                    db.Ado.Run($"CREATE TABLE {table} ({string.Join(", ", defs)})", new List<object>(), c => c.ExecuteNonQuery());
                    continue;
                }
                var missing = info.Columns.Where(c => !db.DbMaintenance.IsAnyColumn(info.DbTableName, c.DbColumnName, false)).ToList();
                if (missing.Count > 0 && backupRows != null)
                {
                    db.Ado.Run($"CREATE TABLE {Sql.Q(info.DbTableName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"))} AS SELECT * FROM {table} LIMIT @p0",
                        new List<object> { backupRows }, c => c.ExecuteNonQuery());
                }
                foreach (var c in missing)
                {
                    db.DbMaintenance.AddColumn(info.DbTableName, new DbColumnInfo { DbColumnName = c.DbColumnName, DataType = TypeOf(c), IsNullable = c.IsNullable, DefaultValue = c.DefaultValue });
                }
            }
            backupRows = null;
        }

        private string TypeOf(EntityColumnInfo c)
        {
            var name = db.Ado.DbBind.GetDbTypeName(c.PropertyInfo.PropertyType.Name);
            return name == "text" && stringLength > 0 ? $"varchar({stringLength})" : name;
        }
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient db;

        internal DbMaintenanceProvider(SqlSugarClient db) { this.db = db; }

        public bool IsAnyTable(string tableName, bool isCache = true) =>
            Count("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", tableName) > 0;

        public bool IsAnyColumn(string tableName, string column, bool isCache = true) =>
            Count("SELECT count(*) FROM pragma_table_info(@p0) WHERE name = @p1 COLLATE NOCASE", tableName, column) > 0;

        public bool AddColumn(string tableName, DbColumnInfo column)
        {
            db.Ado.Run($"ALTER TABLE {Sql.Q(tableName)} ADD COLUMN {Sql.Q(column.DbColumnName)} {column.DataType}{Sql.Tail(column.IsNullable, column.DefaultValue)}",
                new List<object>(), c => c.ExecuteNonQuery());
            return true;
        }

        /// <summary>
        /// SQLite makes the file on first open; only its folder has to exist.
        /// </summary>
        public bool CreateDatabase()
        {
            var dir = Path.GetDirectoryName(new SqliteConnectionStringBuilder(db.CurrentConnectionConfig.ConnectionString).DataSource);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            db.Ado.Run("SELECT 1", new List<object>(), c => c.ExecuteScalar());
            return true;
        }

        private long Count(string sql, params object[] ps) => db.Ado.Run(sql, ps, c => (long)c.ExecuteScalar());
    }

    public class SqlSugarClient : IDisposable
    {
        public SqlSugarClient(ConnectionConfig config)
        {
            CurrentConnectionConfig = config;
            Ado = new AdoProvider(this);
            CodeFirst = new CodeFirstProvider(this);
            DbMaintenance = new DbMaintenanceProvider(this);
        }

        /// <summary>
        /// Read on every command, so a changed ConnectionString takes effect on the next one.
        /// </summary>
        public ConnectionConfig CurrentConnectionConfig { get; }
        public AopProvider Aop { get; } = new AopProvider();
        public AdoProvider Ado { get; }
        public CodeFirstProvider CodeFirst { get; }
        public DbMaintenanceProvider DbMaintenance { get; }
        public EntityMaintenance EntityMaintenance { get; } = new EntityMaintenance();

        public QueryableProvider<T> Queryable<T>() where T : class, new() => new QueryableProvider<T>(this);
        public InsertableProvider<T> Insertable<T>(T entity) where T : class, new() => new InsertableProvider<T>(this, new List<T> { entity });
        public InsertableProvider<T> Insertable<T>(List<T> entities) where T : class, new() => new InsertableProvider<T>(this, entities);
        public UpdateableProvider<T> Updateable<T>(T entity) where T : class, new() => new UpdateableProvider<T>(this, entity);
        public UpdateableProvider<T> Updateable<T>() where T : class, new() => new UpdateableProvider<T>(this, null);
        public DeleteableProvider<T> Deleteable<T>() where T : class, new() => new DeleteableProvider<T>(this);

        public void Dispose() { }
    }

    public class SqlSugarScope : SqlSugarClient
    {
        public SqlSugarScope(ConnectionConfig config) : base(config) { }
    }

    internal static class Sql
    {
        private static readonly Dictionary<ExpressionType, string> Ops = new Dictionary<ExpressionType, string>
        {
            [ExpressionType.Equal] = "=", [ExpressionType.NotEqual] = "<>", [ExpressionType.GreaterThan] = ">",
            [ExpressionType.GreaterThanOrEqual] = ">=", [ExpressionType.LessThan] = "<", [ExpressionType.LessThanOrEqual] = "<=",
            [ExpressionType.AndAlso] = "AND", [ExpressionType.OrElse] = "OR",
        };

        internal static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// Defaults come from the entity attributes; SQLite takes no parameter in a column definition.
        /// </summary>
        internal static string Tail(bool nullable, string defaultValue) =>
            (nullable ? " NULL" : " NOT NULL") + (defaultValue == null ? "" : " DEFAULT '" + defaultValue.Replace("'", "''") + "'");

        internal static string Param(List<object> ps, object value)
        {
            ps.Add(value);
            return "@p" + (ps.Count - 1);
        }

        /// <summary>
        /// A part that does not read the lambda's row is worked out here and sent as a parameter.
        /// </summary>
        internal static string Expr(Expression e, List<object> ps) => e switch
        {
            LambdaExpression l => Expr(l.Body, ps),
            UnaryExpression { NodeType: ExpressionType.Convert } u => Expr(u.Operand, ps),
            UnaryExpression { NodeType: ExpressionType.Not } u => "NOT " + Expr(u.Operand, ps),
            BinaryExpression b when Ops.ContainsKey(b.NodeType) => $"({Expr(b.Left, ps)} {Ops[b.NodeType]} {Expr(b.Right, ps)})",
            MemberExpression { Expression: ParameterExpression } m => Q(m.Member.Name),
            MethodCallExpression { Method.Name: "ToLower", Object: MemberExpression { Expression: ParameterExpression } } c => $"lower({Expr(c.Object, ps)})",
            MethodCallExpression { Method.Name: "Equals", Object: not null } c => $"({Expr(c.Object, ps)} = {Expr(c.Arguments[0], ps)})",
            _ => Param(ps, Expression.Lambda(e).Compile().DynamicInvoke()),
        };

        /// <summary>
        /// Column names of p => p.a or p => new { p.a, p.b }.
        /// </summary>
        internal static IEnumerable<string> Members(LambdaExpression l) => l.Body switch
        {
            NewExpression n => n.Arguments.Select(a => ((MemberExpression)a).Member.Name),
            UnaryExpression u => new[] { ((MemberExpression)u.Operand).Member.Name },
            _ => new[] { ((MemberExpression)l.Body).Member.Name },
        };
    }

    public abstract class SugarStatement<T, TSelf> where T : class, new() where TSelf : SugarStatement<T, TSelf>
    {
        internal readonly SqlSugarClient db;
        internal readonly EntityInfo info;
        internal readonly List<object> ps = new List<object>();
        private readonly List<string> where = new List<string>();

        internal SugarStatement(SqlSugarClient db)
        {
            this.db = db;
            info = db.EntityMaintenance.GetEntityInfo(typeof(T));
        }

        internal string Table => Sql.Q(info.DbTableName);
        internal string Filter => where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where);
        internal void AddWhere(string column, object value) => where.Add($"{Sql.Q(column)} = {Sql.Param(ps, value)}");
        internal int Execute(string sql) => db.Ado.Run(sql, ps, c => c.ExecuteNonQuery());

        public TSelf Where(Expression<Func<T, bool>> expression)
        {
            where.Add(Sql.Expr(expression, ps));
            return (TSelf)this;
        }
    }

    public class QueryableProvider<T> : SugarStatement<T, QueryableProvider<T>> where T : class, new()
    {
        private string order = "";

        internal QueryableProvider(SqlSugarClient db) : base(db) { }

        public QueryableProvider<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            order = $" ORDER BY {Sql.Q(Sql.Members(expression).First())} {(type == OrderByType.Desc ? "DESC" : "ASC")}";
            return this;
        }

        public List<T> ToList() =>
            db.Ado.Read<T>($"SELECT {string.Join(", ", info.Columns.Select(c => Sql.Q(c.DbColumnName)))} FROM {Table}{Filter}{order}", ps, info);

        public bool Any() => db.Ado.Run($"SELECT EXISTS(SELECT 1 FROM {Table}{Filter})", ps, c => (long)c.ExecuteScalar() == 1);

        public bool Any(Expression<Func<T, bool>> expression) => Where(expression).Any();
    }

    public class InsertableProvider<T> : SugarStatement<T, InsertableProvider<T>> where T : class, new()
    {
        private readonly List<T> rows;
        private readonly HashSet<string> ignored = new HashSet<string>();

        internal InsertableProvider(SqlSugarClient db, List<T> rows) : base(db) { this.rows = rows; }

        public InsertableProvider<T> IgnoreColumns(Expression<Func<T, object>> columns)
        {
            ignored.UnionWith(Sql.Members(columns));
            return this;
        }

        /// <summary>
        /// Identity columns are always left to the database. Returns the number of rows inserted.
        /// </summary>
        public int ExecuteCommand() => rows.Count(row => Insert(row) > 0);

        /// <summary>
        /// Inserts the row and gives it back with the identity the database chose.
        /// </summary>
        public T ExecuteReturnEntity()
        {
            var row = rows[0];
            long id = Insert(row);
            var key = info.Columns.FirstOrDefault(c => c.IsIdentity);
            key?.PropertyInfo.SetValue(row, Convert.ChangeType(id, key.PropertyInfo.PropertyType));
            return row;
        }

        private long Insert(T row)
        {
            var columns = info.Columns.Where(c => !c.IsIdentity && !ignored.Contains(c.DbColumnName)).ToList();
            var values = columns.Select(c => c.PropertyInfo.GetValue(row)).ToList();
            string sql = $"INSERT INTO {Table} ({string.Join(", ", columns.Select(c => Sql.Q(c.DbColumnName)))}) " +
                $"VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))}); SELECT last_insert_rowid()";
            return db.Ado.Run(sql, values, c => (long)c.ExecuteScalar());
        }
    }

    public class UpdateableProvider<T> : SugarStatement<T, UpdateableProvider<T>> where T : class, new()
    {
        private readonly T row;
        private readonly List<string> sets = new List<string>();
        private string[] keys;

        internal UpdateableProvider(SqlSugarClient db, T row) : base(db) { this.row = row; }

        /// <summary>
        /// The row is matched on these columns instead of its primary key.
        /// </summary>
        public UpdateableProvider<T> WhereColumns(Expression<Func<T, object>> columns)
        {
            keys = Sql.Members(columns).ToArray();
            return this;
        }

        /// <summary>
        /// p => new T { A = value, … }: only those columns are written.
        /// </summary>
        public UpdateableProvider<T> SetColumns(Expression<Func<T, T>> columns)
        {
            foreach (MemberAssignment a in ((MemberInitExpression)columns.Body).Bindings)
            {
                sets.Add($"{Sql.Q(a.Member.Name)} = {Sql.Expr(a.Expression, ps)}");
            }
            return this;
        }

        /// <summary>
        /// An entity update writes every column except the primary key and identity.
        /// </summary>
        public int ExecuteCommand()
        {
            if (row != null)
            {
                var match = keys ?? info.Columns.Where(c => c.IsPrimarykey).Select(c => c.DbColumnName).ToArray();
                foreach (var c in info.Columns)
                {
                    object value = c.PropertyInfo.GetValue(row);
                    if (match.Contains(c.DbColumnName)) AddWhere(c.DbColumnName, value);
                    else if (!c.IsPrimarykey && !c.IsIdentity) sets.Add($"{Sql.Q(c.DbColumnName)} = {Sql.Param(ps, value)}");
                }
            }
            return Execute($"UPDATE {Table} SET {string.Join(", ", sets)}{Filter}");
        }
    }

    public class DeleteableProvider<T> : SugarStatement<T, DeleteableProvider<T>> where T : class, new()
    {
        internal DeleteableProvider(SqlSugarClient db) : base(db) { }

        public DeleteableProvider<T> In(object primaryKeyValue)
        {
            AddWhere(info.Columns.First(c => c.IsPrimarykey).DbColumnName, primaryKeyValue);
            return this;
        }

        public int ExecuteCommand() => Execute($"DELETE FROM {Table}{Filter}");
    }
}
