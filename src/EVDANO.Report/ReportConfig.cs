/*
 * Static settings for the report system, read from the application's appSettings. The static
 * constructor calls Reset once, so the values are loaded on first use of the class, and Reset can
 * be called again to reread them. Reset resolves the local template directory and creates it if
 * needed. It then picks the connection string, database driver and dialect, with fallbacks, and
 * finally maps the deploy setting to a mode.
 */
using System;
using System.IO;
using System.Configuration;
using EVDANO.DAC;
using EVDANO.Common;


namespace EVDANO.Reports
{
    class ReportConfig
    {
        /// <summary>
        /// If Reset throws here, for example because the directory cannot be created, the runtime
        /// wraps the error in a TypeInitializationException. The class then stays unusable for the
        /// rest of the AppDomain.
        /// </summary>
        static ReportConfig()
        {
            Reset();
        }

        /// <summary>
        /// 报表模板本地保存或者编辑的时候用的目录
        /// </summary>
        public static String LocalReportDir
        {
            get;
            set;
        }
        /// <summary>
        /// 当前报表系统使用的数据库
        /// </summary>
        public static String ReportConnectionString
        {
            get;
            set;
        }
        /// <summary>
        /// 当前报表系统默认数据库的驱动
        /// </summary>
        public static EnumDbDriver ReportConnectionDriver
        {
            get;
            set;
        }
        /// <summary>
        /// 当前报表系统使用的数据库方言
        /// </summary>
        public static EnumDialect ReportConnectionDialect
        {
            get;
            set;
        }
        /// <summary>
        /// 报表系统的部署类型
        /// </summary>
        public static EnumReportDeployMode DeployMode
        {
            get;
            set;
        }

        public static void Reset()
        {
            #region LocalReportDir
            // An empty value gives base path + "Reports". A relative value such as "Tpl" becomes
            // base path + "Tpl". A rooted value such as "D:\Tpl" is kept as is.
            LocalReportDir = ConfigurationSettings.AppSettings["Report.LocalPath"];
            if (String.IsNullOrEmpty(LocalReportDir))
            {
                LocalReportDir = Path.Combine(FilePathHelper.GetBasePath(), "Reports");
            }
            else if (!Path.IsPathRooted(LocalReportDir))
            {
                LocalReportDir = Path.Combine(FilePathHelper.GetBasePath(), LocalReportDir); 
            }
            if (!Directory.Exists(LocalReportDir))
            {
                // A failure is logged with the full path and then rethrown, so callers still see
                // the original exception.
                try
                {
                    Directory.CreateDirectory(LocalReportDir);
                }
                catch (Exception ex)
                {

                    Logger.LogException("创建本地报表模板路径失败：\r\n" + LocalReportDir, ex);
                    throw;
                }

            }
            #endregion


            #region 数据库信息
            // A report-specific connection string takes precedence. When it is missing or empty,
            // the shared "ConnectionString" key is used.
            ReportConnectionString = ConfigurationSettings.AppSettings["Report.ConnectionString"];
            if (String.IsNullOrEmpty(ReportConnectionString))
            {
                //使用公共的连接字符串
                ReportConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            }
            // Driver and dialect come from the shared keys, not report-specific ones. An empty
            // value falls back to OleDb and the Default dialect respectively.
            String strDriver = ConfigurationSettings.AppSettings["Driver"];
            if (String.IsNullOrEmpty(strDriver))
            {
                ReportConnectionDriver = EnumDbDriver.OleDb;
            }
            else
            {
                ReportConnectionDriver = DbDriverHelper.GetDriverTypeByName(strDriver);
            }


            String strDialect = ConfigurationSettings.AppSettings["Dialect"];
            if (String.IsNullOrEmpty(strDialect))
            {
                ReportConnectionDialect = EnumDialect.Default;
            }
            else
            {
                ReportConnectionDialect = DialectHelper.GetDialectByName(strDialect);
            }
            #endregion

            #region 报表部署类型
            // "1" selects Local and "2" selects Lite. A missing value, "0" or any other text such
            // as "3" gives Remote.
            var mode = ConfigurationSettings.AppSettings["Report.Deploy"];
            if (String.IsNullOrEmpty(mode) || mode == "0")
            {
                DeployMode = EnumReportDeployMode.Remote;
            }
            else if (mode == "1")
            {
                DeployMode = EnumReportDeployMode.Local;
            }
            else if (mode == "2")
            {
                DeployMode = EnumReportDeployMode.Lite;
            }
            else
            {
                DeployMode = EnumReportDeployMode.Remote;
            }
            #endregion
        }

       
    }
}
