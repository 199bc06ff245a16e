/*
 * Holds process-wide database settings for the report data-access layer, read from appSettings.
 * The static constructor maps the Driver and Dialect keys to a driver and dialect pair once. The
 * two connection strings are read on first access and cached in static fields. BeginTransaction
 * combines ConnectionString, Driver and DataBase, and the Oracle template DAO checks Driver to
 * choose its connection.
 */
using EVDANO.DAC;
using System;
using System.Configuration;

namespace EVDANO.Reports.DAO
{
    /// <summary>
    /// 数据访问的配置
    /// </summary>
    class ReportDAOConfig
    {
        /// <summary>
        /// 保存访问注册表连接字符串的名称
        /// </summary>
        static string connStrConfigName = "Report.ManagerConnectionString";

        /// <summary>
        /// 读取配置表的连接字符串
        /// </summary>
        static string _connectionString = null;
        /// <summary>
        /// Cache for ConnectionString2; it stays null while both key reads return null, so the
        /// lookup repeats on each access.
        /// </summary>
        static string _connectionString2 = null;
        /// <summary>
        /// 数据驱动
        /// </summary>
        static EnumDbDriver _Driver = EnumDbDriver.MSSQL;
        /// <summary>
        /// 数据库类型
        /// </summary>
        static EnumDialect _DataBase = EnumDialect.MSSQL;

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static ReportDAOConfig()
        {
            string driver = ConfigurationSettings.AppSettings["Driver"];
            string dialect = ConfigurationSettings.AppSettings["Dialect"];
            // The comparisons are exact and case-sensitive: Access needs driver oledb, while
            // Oracle over OleDb needs driver Oledb. Any other pair, including missing keys, falls
            // back to MSSQL.
            if (driver == "oledb" && dialect == "access")
            {
                Driver = EnumDbDriver.OleDb;
                DataBase = EnumDialect.Access;
            }
            else if (dialect == "Oracle" && driver == "OracleDataClient")
            {
                Driver = EnumDbDriver.OracleDataClient;
                DataBase = EnumDialect.Oracle;
            }
            else if (dialect == "Oracle" && driver == "OracleDataAccess")
            {
                Driver = EnumDbDriver.OracleDataAccess;
                DataBase = EnumDialect.Oracle;
            }
            else if (dialect == "Oracle" && driver == "Oledb")
            {
                Driver = EnumDbDriver.OleDb;
                DataBase = EnumDialect.Oracle;
            }
            else
            {
                Driver = EnumDbDriver.MSSQL;
                DataBase = EnumDialect.MSSQL;
            }
        }


        /// <summary>
        /// 开始一个事务，并使用指定的事务隔离级别。
        /// 使用完成后，须用using方式或调用自己的Dispose方法。
        /// 若没有使用using则使用结束时请执行这个自己的Dispose方法。
        /// </summary>
        public static DbTransactionEx BeginTransaction()
        {
            // The transaction always uses ConnectionString, never ConnectionString2, so it raises
            // the same configuration error when no connection string is set.
            return DACHelper.BeginTransaction(ReportDAOConfig.ConnectionString
                , ReportDAOConfig.Driver, ReportDAOConfig.DataBase);
        }

        /// <summary>
        /// 获取当前数据库连接字符串
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                if (_connectionString == null)
                {
                    // Report.ManagerConnectionString is tried first, then ConnectionString, and an
                    // empty value counts as missing. The result is cached, so later configuration
                    // changes are not seen.
                    _connectionString = ConfigurationSettings.AppSettings[connStrConfigName];
                    if (string.IsNullOrEmpty(_connectionString))
                    {
                        _connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        if (string.IsNullOrEmpty(_connectionString))
                        {
                            // Thrown on every access while neither key is set, because nothing is
                            // cached when the lookup fails.
                            throw new Exception("无法读取配置节点[" + connStrConfigName + "] 或 [ConnectionString] 的数据库连接串，\r\n请在web.config或app.config配置");
                        }
                    }
                }
                return _connectionString;
            }
        }
        public static string ConnectionString2
        {
            get
            {
                if (_connectionString2 == null)
                {
                    // Falls back to ConnectionString without throwing, so this can return null or
                    // empty when neither key holds a value.
                    _connectionString2 = ConfigurationSettings.AppSettings["ConnectionString2"];
                    if (string.IsNullOrEmpty(_connectionString2))
                    {
                        _connectionString2 = ConfigurationSettings.AppSettings["ConnectionString"];
                    }
                }
                return _connectionString2;
            }
        }
        /// <summary>
        /// 获取或设置数据库驱动提供程序
        /// </summary>
        public static EnumDbDriver Driver
        {
            get { return ReportDAOConfig._Driver; }
            // The setter is private, and only the static constructor assigns Driver and DataBase.
            private set { ReportDAOConfig._Driver = value; }
        }

        /// <summary>
        /// 获取或设置当前数据库的类型
        /// </summary>
        public static EnumDialect DataBase
        {
            get { return ReportDAOConfig._DataBase; }
            private set { ReportDAOConfig._DataBase = value; }
        }
    }
}
