// 代用品（stand-in）：EVDANO 框架的数据访问层 EVDANO.DAC，原框架在此无法获得。
// 这里没有 SQL Server、Oracle、Access：各种驱动都用 SQLite（Mono.Data.Sqlite）打开连接字符串；
// 除非命令标明 NotTractSql，DAO 使用的 SQL Server 写法（select top N、LIKE 的 [ ] 字符类）保持 SQL Server 的含义。
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using EVDANO.Common.SpellCode;
using EVDANO.DAC.EntityCore;
using Mono.Data.Sqlite;

namespace EVDANO.DAC
{
    /// <summary>
    /// 数据库驱动
    /// </summary>
    public enum EnumDbDriver
    {
        OleDb,
        MSSQL,
        OracleDataClient,
        OracleDataAccess
    }

    /// <summary>
    /// 数据库方言
    /// </summary>
    public enum EnumDialect
    {
        Default,
        MSSQL,
        Oracle,
        Access
    }

    /// <summary>
    /// 驱动名称解析
    /// </summary>
    public static class DbDriverHelper
    {
        public static EnumDbDriver GetDriverTypeByName(string name)
        {
            return (EnumDbDriver)Enum.Parse(typeof(EnumDbDriver), name.Trim(), true);
        }
    }

    /// <summary>
    /// 方言名称解析
    /// </summary>
    public static class DialectHelper
    {
        public static EnumDialect GetDialectByName(string name)
        {
            return (EnumDialect)Enum.Parse(typeof(EnumDialect), name.Trim(), true);
        }
    }

    /// <summary>
    /// 数据访问辅助
    /// </summary>
    public static class DACHelper
    {
        static DACHelper()
        {
            SqliteFunction.RegisterFunction(typeof(MsSqlLike));
            SqliteFunction.RegisterFunction(typeof(MsSqlLikeEscape));
        }

        /// <summary>
        /// 开始一个事务，使用完成后须 Dispose
        /// </summary>
        public static DbTransactionEx BeginTransaction(string connectionString, EnumDbDriver driver, EnumDialect dialect)
        {
            return new DbTransactionEx(Open(connectionString));
        }

        internal static SqliteConnection Open(string connectionString)
        {
            SqliteConnection conn = new SqliteConnection(connectionString);
            conn.Open();
            return conn;
        }

        private static readonly Regex TopRegex = new Regex(@"^(\s*select\s+)top\s+(\d+)\s+", RegexOptions.IgnoreCase);

        /// <summary>
        /// 把 DAO 所用的 SQL Server 写法转成 SQLite 写法：select top N ... 改为 ... limit N
        /// </summary>
        internal static string TractSql(string sql)
        {
            Match m = TopRegex.Match(sql);
            if (!m.Success)
            {
                return sql;
            }
            return m.Groups[1].Value + sql.Substring(m.Length).TrimEnd(' ', '\t', '\r', '\n', ';') + " limit " + m.Groups[2].Value;
        }

        /// <summary>
        /// SQL Server 的 LIKE：% _ 与 [字符类]，不区分大小写
        /// </summary>
        internal static bool Like(string text, string pattern, char? escape)
        {
            StringBuilder rx = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (escape.HasValue && c == escape.Value && i + 1 < pattern.Length)
                {
                    rx.Append(Regex.Escape(pattern[++i].ToString()));
                }
                else if (c == '%')
                {
                    rx.Append(".*");
                }
                else if (c == '_')
                {
                    rx.Append('.');
                }
                else if (c == '[' && pattern.IndexOf(']', i + 1) > i + 1)
                {
                    int end = pattern.IndexOf(']', i + 1);
                    string set = pattern.Substring(i + 1, end - i - 1);
                    bool negate = set.StartsWith("^");
                    rx.Append(negate ? "[^" : "[").Append(set.Substring(negate ? 1 : 0).Replace("\\", "\\\\").Replace("[", "\\[")).Append(']');
                    i = end;
                }
                else
                {
                    rx.Append(Regex.Escape(c.ToString()));
                }
            }
            return Regex.IsMatch(text, rx.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }

    [SqliteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class MsSqlLike : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[1] == null || args[0] is DBNull || args[1] is DBNull)
            {
                return null;
            }
            char? escape = null;
            if (args.Length > 2 && args[2] != null && args[2].ToString().Length > 0)
            {
                escape = args[2].ToString()[0];
            }
            return DACHelper.Like(Convert.ToString(args[1], CultureInfo.InvariantCulture), Convert.ToString(args[0], CultureInfo.InvariantCulture), escape) ? 1 : 0;
        }
    }

    [SqliteFunction(Name = "like", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class MsSqlLikeEscape : MsSqlLike
    {
    }

    /// <summary>
    /// 数据访问事务
    /// </summary>
    public class DbTransactionEx : IDisposable
    {
        internal DbTransactionEx(SqliteConnection connection)
        {
            this.Connection = connection;
            this.Transaction = connection.BeginTransaction();
        }

        internal SqliteConnection Connection { get; private set; }

        internal SqliteTransaction Transaction { get; private set; }

        public void Dispose()
        {
            this.Transaction.Dispose();
            this.Connection.Dispose();
        }
    }

    /// <summary>
    /// 命令：? 为按位置的参数；带名称的参数绑定 SQL 中的 @name 或 :name
    /// </summary>
    public class DbCommandEx
    {
        private readonly List<KeyValuePair<string, SqliteParameter>> parameters = new List<KeyValuePair<string, SqliteParameter>>();

        public string CommandText { get; set; }

        /// <summary>
        /// 为 true 时 SQL 原样执行，不做方言转换
        /// </summary>
        public bool NotTractSql { get; set; }

        public void AddParameterValue(object value, DbType dbType)
        {
            this.AddParameterValue(null, value, dbType);
        }

        public void AddParameterValue(string name, object value, DbType dbType)
        {
            SqliteParameter par = new SqliteParameter();
            par.DbType = dbType;
            par.Value = value ?? DBNull.Value;
            this.parameters.Add(new KeyValuePair<string, SqliteParameter>(name, par));
        }

        internal SqliteCommand Build(SqliteConnection connection, SqliteTransaction transaction, int timeout)
        {
            SqliteCommand cmd = new SqliteCommand(this.NotTractSql ? this.CommandText : DACHelper.TractSql(this.CommandText), connection, transaction);
            cmd.CommandTimeout = timeout;
            foreach (KeyValuePair<string, SqliteParameter> pair in this.parameters)
            {
                if (pair.Key != null)
                {
                    bool colon = this.CommandText.Contains(":" + pair.Key) && !this.CommandText.Contains("@" + pair.Key);
                    pair.Value.ParameterName = (colon ? ":" : "@") + pair.Key;
                }
                cmd.Parameters.Add(pair.Value);
            }
            return cmd;
        }
    }

    /// <summary>
    /// SQL 执行辅助
    /// </summary>
    public class SqlHelper
    {
        private readonly string connectionString;
        private readonly DbTransactionEx transaction;

        public SqlHelper(string connectionString, EnumDbDriver driver, EnumDialect dialect)
        {
            this.connectionString = connectionString;
            this.CommandTimeout = 30;
        }

        public SqlHelper(DbTransactionEx transaction)
        {
            this.transaction = transaction;
            this.CommandTimeout = 30;
        }

        public int CommandTimeout { get; set; }

        public DbCommandEx CreateCommandEx()
        {
            return new DbCommandEx();
        }

        public DbCommandEx CreateCommandEx(string sql)
        {
            return new DbCommandEx { CommandText = sql };
        }

        public object ExecuteScalar(DbCommandEx cmd)
        {
            return this.Execute(cmd, c => c.ExecuteScalar());
        }

        public int ExecuteNonQuery(DbCommandEx cmd)
        {
            return this.Execute(cmd, c => c.ExecuteNonQuery());
        }

        public DataTable GetTable(DbCommandEx cmd)
        {
            return this.Execute(cmd, c =>
            {
                DataTable table = new DataTable();
                using (SqliteDataReader reader = c.ExecuteReader())
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object first = rows.ConvertAll(v => v[i]).Find(v => !(v is DBNull));
                        table.Columns.Add(reader.GetName(i), first == null ? typeof(string) : first.GetType());
                    }
                    rows.ForEach(v => table.Rows.Add(v));
                }
                return table;
            });
        }

        internal T Execute<T>(DbCommandEx cmd, Func<SqliteCommand, T> action)
        {
            if (this.transaction != null)
            {
                using (SqliteCommand command = cmd.Build(this.transaction.Connection, this.transaction.Transaction, this.CommandTimeout))
                {
                    return action(command);
                }
            }
            using (SqliteConnection conn = DACHelper.Open(this.connectionString))
            using (SqliteCommand command = cmd.Build(conn, null, this.CommandTimeout))
            {
                return action(command);
            }
        }
    }

    /// <summary>
    /// 实体辅助：按 EntityTableMapping / EntityPropMapping 在行与实体之间映射
    /// </summary>
    public class EntityHelper : SqlHelper
    {
        public EntityHelper(string connectionString, EnumDbDriver driver, EnumDialect dialect)
            : base(connectionString, driver, dialect)
        {
        }

        public EntityHelper(DbTransactionEx transaction)
            : base(transaction)
        {
        }

        public static string GetTableName(Type type)
        {
            EntityTableMappingAttribute table = (EntityTableMappingAttribute)Attribute.GetCustomAttribute(type, typeof(EntityTableMappingAttribute));
            return (table.UseDefaultSchema ? EntityAnaliser.DefaultSchema : string.Empty) + table.TableName;
        }

        public List<T> SelectMany<T>(string sql) where T : new()
        {
            return this.SelectMany<T>(this.CreateCommandEx(sql));
        }

        public List<T> SelectMany<T>(DbCommandEx cmd) where T : new()
        {
            DataTable table = this.GetTable(cmd);
            List<T> result = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                T entity = new T();
                foreach (KeyValuePair<PropertyInfo, EntityPropMappingAttribute> col in Columns(typeof(T)))
                {
                    if (table.Columns.Contains(col.Value.DBColumnName) && !(row[col.Value.DBColumnName] is DBNull))
                    {
                        Type type = Nullable.GetUnderlyingType(col.Key.PropertyType) ?? col.Key.PropertyType;
                        object value = row[col.Value.DBColumnName];
                        col.Key.SetValue(entity, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture), null);
                    }
                }
                result.Add(entity);
            }
            return result;
        }

        public T SelectSingle<T>(DbCommandEx cmd) where T : class, new()
        {
            List<T> list = this.SelectMany<T>(cmd);
            return list.Count == 0 ? null : list[0];
        }

        public int Insert(object entity)
        {
            Prepare(entity, EnumEntityCRUDType.Add);
            List<string> names = new List<string>();
            DbCommandEx cmd = this.CreateCommandEx();
            foreach (KeyValuePair<PropertyInfo, EntityPropMappingAttribute> col in Columns(entity.GetType()))
            {
                if (!col.Value.IsDBGenerate)
                {
                    names.Add(col.Value.DBColumnName);
                    cmd.AddParameterValue(col.Key.GetValue(entity, null), col.Value.DbType);
                }
            }
            cmd.CommandText = string.Format("insert into {0} ({1}) values ({2})", GetTableName(entity.GetType()), string.Join(", ", names), string.Join(", ", names.ConvertAll(n => "?")));
            return this.ExecuteNonQuery(cmd);
        }

        public int Update(object entity)
        {
            Prepare(entity, EnumEntityCRUDType.Modify);
            List<string> sets = new List<string>();
            DbCommandEx cmd = this.CreateCommandEx();
            foreach (KeyValuePair<PropertyInfo, EntityPropMappingAttribute> col in Columns(entity.GetType()))
            {
                if (!col.Value.IsPrimaryKey && !col.Value.IsDBGenerate)
                {
                    sets.Add(col.Value.DBColumnName + " = ?");
                    cmd.AddParameterValue(col.Key.GetValue(entity, null), col.Value.DbType);
                }
            }
            cmd.CommandText = string.Format("update {0} set {1} where {2}", GetTableName(entity.GetType()), string.Join(", ", sets), KeyFilter(entity, cmd));
            return this.ExecuteNonQuery(cmd);
        }

        public int Delete(object entity)
        {
            DbCommandEx cmd = this.CreateCommandEx();
            cmd.CommandText = string.Format("delete from {0} where {1}", GetTableName(entity.GetType()), KeyFilter(entity, cmd));
            return this.ExecuteNonQuery(cmd);
        }

        private static string KeyFilter(object entity, DbCommandEx cmd)
        {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<PropertyInfo, EntityPropMappingAttribute> col in Columns(entity.GetType()))
            {
                if (col.Value.IsPrimaryKey)
                {
                    keys.Add(col.Value.DBColumnName + " = ?");
                    cmd.AddParameterValue(col.Key.GetValue(entity, null), col.Value.DbType);
                }
            }
            return string.Join(" and ", keys);
        }

        private static List<KeyValuePair<PropertyInfo, EntityPropMappingAttribute>> Columns(Type type)
        {
            List<KeyValuePair<PropertyInfo, EntityPropMappingAttribute>> result = new List<KeyValuePair<PropertyInfo, EntityPropMappingAttribute>>();
            foreach (PropertyInfo prop in type.GetProperties())
            {
                EntityPropMappingAttribute map = (EntityPropMappingAttribute)Attribute.GetCustomAttribute(prop, typeof(EntityPropMappingAttribute));
                if (map != null)
                {
                    result.Add(new KeyValuePair<PropertyInfo, EntityPropMappingAttribute>(prop, map));
                }
            }
            return result;
        }

        /// <summary>
        /// 按属性上的标记填写当前时间、拼音码、五笔码
        /// </summary>
        private static void Prepare(object entity, EnumEntityCRUDType crudType)
        {
            SpellAndWbCodeTookit tookit = new SpellAndWbCodeTookit();
            foreach (PropertyInfo prop in entity.GetType().GetProperties())
            {
                EntityPropDateTimeNowAttribute now = (EntityPropDateTimeNowAttribute)Attribute.GetCustomAttribute(prop, typeof(EntityPropDateTimeNowAttribute));
                if (now != null && (now.CRUDType & crudType) == crudType)
                {
                    prop.SetValue(entity, DateTime.Now, null);
                }
                EntityPropSpellCodeGenerateAttribute spell = (EntityPropSpellCodeGenerateAttribute)Attribute.GetCustomAttribute(prop, typeof(EntityPropSpellCodeGenerateAttribute));
                if (spell != null)
                {
                    prop.SetValue(entity, tookit.GetSpellCode(Convert.ToString(entity.GetType().GetProperty(spell.PropertyName).GetValue(entity, null))), null);
                }
                EntityPropWBCodeGenerateAttribute wb = (EntityPropWBCodeGenerateAttribute)Attribute.GetCustomAttribute(prop, typeof(EntityPropWBCodeGenerateAttribute));
                if (wb != null)
                {
                    prop.SetValue(entity, tookit.GetWBCode(Convert.ToString(entity.GetType().GetProperty(wb.PropertyName).GetValue(entity, null))), null);
                }
            }
        }
    }
}
