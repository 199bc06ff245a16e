/*
 * Creates the data-access object for a requested interface, choosing the SQL Server or Oracle
 * classes once per process from the AppDataBaseVersion setting. CreateDataMap maps the interface's
 * full name to a concrete class through a fixed switch. The overload that takes a transaction also
 * attaches it through ReportDAOBase.Transaction. A lock-guarded name-to-type dictionary, with
 * lookup and registration helpers, is kept alongside.
 */
using EVDANO.Common;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace EVDANO.Reports.DAO
{
    /// <summary>
    /// 报表服务的数据访问对象的创建工厂
    /// </summary>
    sealed class ReportDAOCreator
    {
        /// <summary>
        /// 保存类型名和类型对象类对应字典
        /// </summary>
        private static Dictionary<string, Type> DictType = new Dictionary<string, Type>();

        /// <summary>
        /// 同步访问锁对象
        /// </summary>
        private static object SyncObj = new object();

        /// <summary>
        /// 静态构造方法
        /// </summary>
        static ReportDAOCreator()
        {           
            // Only the exact value Oracle selects Oracle; anything else, including a missing key,
            // selects SQL Server. This key is read separately from the Driver and Dialect keys
            // used by ReportDAOConfig.
            string appDataBaseVersion = ConfigurationSettings.AppSettings["AppDataBaseVersion"];
            if (appDataBaseVersion == "Oracle")
            {
                DBVersion = ReportDBVersion.Oracle;
            }
            else
            {
                DBVersion = ReportDBVersion.SqlServer;
            }
        }

        /// <summary>
        /// 获取或设置当前的数据库版本
        /// </summary>
        static ReportDBVersion DBVersion { get; set; }

        /// <summary>
        /// 根据指定的数据访问对象接口类型及数据库版本创建一个数据访问对象接口实例
        /// </summary>
        /// <typeparam name="T">数据访问对象的接口类型</typeparam>
        /// <param name="transaction">访问数据库所使用的数据访问对象的事务</param>
        /// <returns>返回数据访问对象的类型实例</returns>
        public static T CreateDataMap<T>(EVDANO.DAC.DbTransactionEx transaction) where T : class
        {
            // dataMap stays null for an unrecognised T, and in this overload that null then
            // reaches the Transaction assignment and throws NullReferenceException.
            T dataMap = null;
            // Dispatch is by the full type name of T, so only the three IDAO interfaces listed are
            // recognised.
            string key = typeof(T).FullName;
            if (DBVersion == ReportDBVersion.SqlServer)
            {
                switch (key)
                {
                    case "EVDANO.Reports.DAO.IDAOReport":
                        dataMap = new DAOReport() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOReportTemplate":
                        dataMap = new DAOReportTemplate() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOTemplateSeries":
                        dataMap = new DAOTemplateSeries() as T;
                        break;
                }
            }
            else
            {
                switch (key)
                {
                    case "EVDANO.Reports.DAO.IDAOReport":
                        dataMap = new DAOReportOra() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOReportTemplate":
                        dataMap = new DAOReportTemplateOra() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOTemplateSeries":
                        dataMap = new DAOTemplateSeriesOra() as T;
                        break;
                }
            }
            (dataMap as ReportDAOBase).Transaction = transaction;
            return dataMap;
        }

        /// <summary>
        /// 根据指定的数据访问对象接口类型及数据库版本创建一个数据访问对象接口实例
        /// </summary>
        /// <typeparam name="T">数据访问对象的接口类型</typeparam>
        /// <returns>返回数据访问对象的类型实例</returns>
        public static T CreateDataMap<T>() where T : class
        {
            // Same mapping without a transaction; an unrecognised T returns null, which callers
            // need to check.
            T dataMap = null;
            string key = typeof(T).FullName;
            if (DBVersion == ReportDBVersion.SqlServer)
            {
                switch (key)
                {
                    case "EVDANO.Reports.DAO.IDAOReport":
                        dataMap = new DAOReport() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOReportTemplate":
                        dataMap = new DAOReportTemplate() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOTemplateSeries":
                        dataMap = new DAOTemplateSeries() as T;
                        break;
                }
            }
            else
            {
                switch (key)
                {
                    case "EVDANO.Reports.DAO.IDAOReport":
                        dataMap = new DAOReportOra() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOReportTemplate":
                        dataMap = new DAOReportTemplateOra() as T;
                        break;
                    case "EVDANO.Reports.DAO.IDAOTemplateSeries":
                        dataMap = new DAOTemplateSeriesOra() as T;
                        break;
                }
            }

            return dataMap;
        }

        /// <summary>
        /// 获取指定名称的类型信息
        /// </summary>
        /// <param name="name">类型名称</param>
        /// <returns>若找到名称的类型信息则返回,否则返回null</returns>
        static Type GetDataType(string name)
        {
            // Reads and writes of DictType share SyncObj, so concurrent callers do not race on the
            // dictionary. A name that is not registered returns null.
            lock (SyncObj)
            {
                if (DictType.ContainsKey(name))
                {
                    return DictType[name];
                }
            }
            return null;
        }

        /// <summary>
        /// 添加类型和名称的对应
        /// </summary>
        static void AddType(Type type, string name)
        {
            lock (SyncObj)
            {//注册对象
                // The first registration for a name wins, and a later type under the same name is
                // ignored.
                if (!DictType.ContainsKey(name))
                {
                    DictType.Add(name, type);
                }
            }
        }
    }
}
