/*
 * Serves reports from a local folder instead of a database table. Each report is a group of files
 * sharing the report name: ".repx" for the layout, ".sql" for the query and ".par" for parameters.
 * Series names come from a text file in the same folder. Only query execution touches a database,
 * using the connection settings passed to the constructor. The template methods do nothing in this
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using EVDANO.Reports;
using EVDANO.Common;
using EVDANO.DAC;
using EVDANO.Common.SpellCode;

namespace EVDANO.Reports.Implement
{
    class LiteReportDataAccess : IReportManagerDAC
    {
        /// <summary>
        /// Folder holding the report files. Every path below combines this folder with a report
        /// name and an extension.
        /// </summary>
        string LocalReportDir;
        string ConnectionString;
        EnumDbDriver ConnectionDriver;
        EnumDialect ConnectionDialect;
        /// <summary>
        /// Plain text file in the report folder, with one series name per line.
        /// </summary>
        string ReportSeriesFileName = "REPORT_SERIES.txt";

        public LiteReportDataAccess(string repDir, string connStr, EnumDbDriver connDriver, EnumDialect connDialect)
        {
            this.LocalReportDir = repDir;
            this.ConnectionString = connStr;
            this.ConnectionDriver = connDriver;
            this.ConnectionDialect = connDialect;
        }

        #region 报表
        public List<EntityReport> Report_GetAll()
        {
            List<EntityReport> result = new List<EntityReport>();

            // A missing folder yields an empty list, not an error.
            if (Directory.Exists(this.LocalReportDir))
            {
                // Only ".repx" files define reports, so ".sql" or ".par" files without a matching
                // layout are never listed.
                string[] files = Directory.GetFiles(this.LocalReportDir, "*.repx");
                // One toolkit instance is created before the loop and reused to fill both code
                // fields for every report name.
                SpellAndWbCodeTookit spellTookit = new SpellAndWbCodeTookit();

                foreach (var file in files)
                {
                    FileInfo repFileinfo = new FileInfo(file);
                    EntityReport rep = new EntityReport();
                    // The name is the file name with its extension removed, so "Sales.repx" gives
                    // "Sales".
                    rep.rep_name = repFileinfo.Name.Replace(repFileinfo.Extension, "");
                    rep.pycode = spellTookit.GetSpellCode(rep.rep_name);
                    rep.wbcode = spellTookit.GetWBCode(rep.rep_name);

                    // The parameter file is optional. When it is absent, rep_param keeps the value
                    // the new entity starts with.
                    string parPath = Path.Combine(this.LocalReportDir, rep.rep_name + ".par");
                    if (File.Exists(parPath))
                    {
                        rep.rep_param = File.ReadAllText(parPath);
                    }

                    result.Add(rep);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string, not null, when the report has no ".sql" file.
        /// </summary>
        public string Report_GetSql(string rep_name)
        {
            string sqlpath = Path.Combine(this.LocalReportDir, rep_name + ".sql");

            if (File.Exists(sqlpath))
                return File.ReadAllText(sqlpath);
            else
                return string.Empty;
        }

        /// <summary>
        /// File.Delete does not throw for an absent file, so a report without ".sql" or ".par"
        /// files is still removed. It does throw if the folder itself is missing.
        /// </summary>
        public void Report_Delete(string rep_name)
        {
            File.Delete(Path.Combine(this.LocalReportDir, rep_name + ".repx"));
            File.Delete(Path.Combine(this.LocalReportDir, rep_name + ".sql"));
            File.Delete(Path.Combine(this.LocalReportDir, rep_name + ".par"));
        }

        /// <summary>
        /// Only the query file is written; the layout and parameter files are left untouched. An
        /// empty rep_sql writes nothing and keeps any existing ".sql" file.
        /// </summary>
        public void Report_Save(EntityReport rep)
        {
            if (!string.IsNullOrEmpty(rep.rep_sql))
                File.WriteAllText(Path.Combine(this.LocalReportDir, rep.rep_name + ".sql"), rep.rep_sql, UTF8Encoding.UTF8);
        }

        /// <summary>
        /// The default series is added first. Blank lines and lines that read "默认" after trimming
        /// are skipped, so the default appears only once. Names that pass the check are kept
        /// untrimmed.
        /// </summary>
        public List<EntityReportSeries> ReportSer_GetAll()
        {
            List<EntityReportSeries> result = new List<EntityReportSeries>();
            string filepath = Path.Combine(this.LocalReportDir, this.ReportSeriesFileName);

            //加入默认系列
            EntityReportSeries defseries = new EntityReportSeries();
            defseries.ser_name = "默认";
            result.Add(defseries);

            if (File.Exists(filepath))
            {
                string[] lines = File.ReadAllLines(filepath);
                foreach (var name in lines)
                {
                    if (string.IsNullOrEmpty(name) || name.Trim() == string.Empty || name.Trim() == "默认")
                        continue;

                    EntityReportSeries ser = new EntityReportSeries();
                    ser.ser_name = name;
                    result.Add(ser);
                }
            }

            return result;
        }

        /// <summary>
        /// The query is read from disk on each call and run with the stored connection settings.
        /// Without a ".sql" file the result is an empty table named "report".
        /// </summary>
        public DataTable GetReportDataSource(string rep_name, List<ReportSqlParameter> pars)
        {
            string sqlpath = Path.Combine(this.LocalReportDir, rep_name + ".sql");
            if (File.Exists(sqlpath))
            {
                string sql = File.ReadAllText(sqlpath);
                return ReportSqlExecuter.GetTable(ConnectionString, ConnectionDriver, ConnectionDialect, sql, pars);
            }

            return new DataTable { TableName = "report" };
        }

        /// <summary>
        /// Reads only the one ".sql" file, so the result is a single DataTable, just as in
        /// GetReportDataSource.
        /// </summary>
        public object GetReportMutDataSource(string rep_name, List<ReportSqlParameter> pars)
        {
            string sqlpath = Path.Combine(this.LocalReportDir, rep_name + ".sql");
            if (File.Exists(sqlpath))
            {
                string sql = File.ReadAllText(sqlpath);
                return ReportSqlExecuter.GetTable(ConnectionString, ConnectionDriver, ConnectionDialect, sql, pars);
            }

            return new DataTable { TableName = "report" };
        }

        /// <summary>
        /// 获取主报表及带子报表列表
        /// </summary>
        public List<EntityReport> Report_GetWithSubReport(string rep_name)
        {
            List<EntityReport> lstResult = new List<EntityReport>();
            string repPath = Path.Combine(LocalReportDir, rep_name + ".repx");
            // A missing folder and a missing main ".repx" file both throw FileNotFoundException
            // naming the main file path.
            if (Directory.Exists(LocalReportDir))
            {
                if (File.Exists(repPath))
                {
                    FileInfo subRepFileinfo = new FileInfo(repPath);
                    EntityReport subRep = new EntityReport();
                    subRep.rep_name = subRepFileinfo.Name.Replace(subRepFileinfo.Extension, "");
                    lstResult.Add(subRep);
                }
                else
                {
                    throw new FileNotFoundException("未找到报表文件：" + repPath);
                }

                // Sub-reports are files named "<rep_name>_*.repx", so "Sales_detail.repx" belongs
                // to "Sales". The main report is always the first entry, and a file equal to its
                // path is skipped so it is not listed twice.
                var repFiles = Directory.GetFiles(LocalReportDir, rep_name + "_*.repx");
                foreach (var repFile in repFiles)
                {
                    if (repFile == repPath)
                        continue;

                    FileInfo subRepFileinfo = new FileInfo(repFile);
                    EntityReport subRep = new EntityReport();
                    subRep.rep_name = subRepFileinfo.Name.Replace(subRepFileinfo.Extension, "");
                    lstResult.Add(subRep);
                }
            }
            else
            {
                throw new FileNotFoundException("未找到报表文件：" + repPath);
            }

            return lstResult;
        }
        #endregion

        #region 模板
        /// <summary>
        /// In this mode uploads are ignored and both template reads return empty lists.
        /// </summary>
        public void Template_Upload(EntityRepTemplate tmp)
        {
            //本地模板功能不走这里
        }

        public List<EntityRepTemplate> Template_GetAll()
        {
            //本地模板功能不走这里
            return new List<EntityRepTemplate>();
        }

        public List<EntityRepTemplate> Template_Get(string rep_name)
        {
            //本地模板功能不走这里
            return new List<EntityRepTemplate>();
        }
        #endregion
    }
}
