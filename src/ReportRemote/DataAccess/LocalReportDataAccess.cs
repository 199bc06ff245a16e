/*
 * Implements the report manager contract for the local deployment. Management and template calls
 * are handed to a svcReportService created for each call. The two data source methods load the
 * definition through BIZReport and run rep_sql, plus rep_sql2 when set, on the connection given to
 * the constructor. Each result is passed through RowColConvertHelper.TraceRowColConvert before it
 * is returned.
 */
using System.Collections.Generic;
using System.Data;
using EVDANO.Reports;
using EVDANO.Common;
using EVDANO.DAC;
using EVDANO.Reports.Business;

namespace EVDANO.Reports.Implement
{
    class LocalReportDataAccess : IReportManagerDAC
    {
        /// <summary>
        /// These connection settings are used only by the two data source methods; the delegated
        /// calls and the BIZReport reads do not take them.
        /// </summary>
        string ConnectionString;
        EnumDbDriver ConnectionDriver;
        EnumDialect ConnectionDialect;

        public LocalReportDataAccess(string connStr, EnumDbDriver connDriver, EnumDialect connDialect)
        {
            this.ConnectionString = connStr;
            this.ConnectionDriver = connDriver;
            this.ConnectionDialect = connDialect;
        }

        #region 报表
        /// <summary>
        /// svcReportService holds no state and its Dispose is empty, so a new instance per call
        /// shares nothing and needs no disposal.
        /// </summary>
        public List<EntityReport> Report_GetAll()
        {
            svcReportService svc = new svcReportService();
            return svc.Report_GetAll();
        }

        public string Report_GetSql(string rep_name)
        {
            svcReportService svc = new svcReportService();
            return svc.Report_GetSql(rep_name);
        }

        public void Report_Delete(string rep_name)
        {
            svcReportService svc = new svcReportService();
            svc.Report_Delete(rep_name);
        }

        public void Report_Save(EntityReport rep)
        {
            svcReportService svc = new svcReportService();
            svc.Report_Save(rep);

        }

        public List<EntityReportSeries> ReportSer_GetAll()
        {
            svcReportService svc = new svcReportService();
            return svc.ReportSer_GetAll();
            
        }

        /// <summary>
        /// Unlike svcReportService, this runs rep_sql as one query even if it contains
        /// "&lt;--name--&gt;" section markers. The table is named "table1" before conversion. An
        /// unknown report or an empty rep_sql gives an empty "table1".
        /// </summary>
        public DataTable GetReportDataSource(string rep_name, List<ReportSqlParameter> pars)
        {
            var bizRep = new BIZReport();
            var rep = bizRep.Get(rep_name);
            if (rep != null && !string.IsNullOrEmpty(rep.rep_sql))
            {
                var dt = ReportSqlExecuter.GetTable(ConnectionString, ConnectionDriver, ConnectionDialect, rep.rep_sql, pars);
                dt.TableName = "table1";
                dt = RowColConvertHelper.TraceRowColConvert(rep, dt);
                return dt;
            }

            return new DataTable { TableName = "table1" };
        }

        /// <summary>
        /// The result depends on what is set. Only rep_sql gives a DataTable. Both rep_sql and
        /// rep_sql2 give DataSet "dataset" holding "table1" and "table2". Otherwise the result is
        /// an empty table named "report", not "table1" as in GetReportDataSource.
        /// </summary>
        public object GetReportMutDataSource(string rep_name, List<ReportSqlParameter> pars)
        {
            var bizRep = new BIZReport();
            var rep = bizRep.Get(rep_name);

            //单sql
            if (rep != null && !string.IsNullOrEmpty(rep.rep_sql) &&string.IsNullOrEmpty(rep.rep_sql2))
            {
                var dt = ReportSqlExecuter.GetTable(ConnectionString, ConnectionDriver, ConnectionDialect, rep.rep_sql, pars);
                dt.TableName = "table1";
                dt = RowColConvertHelper.TraceRowColConvert(rep, dt);
                return dt;
            }

            //双sql
            if (rep != null && !string.IsNullOrEmpty(rep.rep_sql) && !string.IsNullOrEmpty(rep.rep_sql2))
            {
                var dt = ReportSqlExecuter.GetTable(ConnectionString, ConnectionDriver, ConnectionDialect, rep.rep_sql, pars);
                dt.TableName = "table1";
                dt = RowColConvertHelper.TraceRowColConvert(rep, dt);

                // The same parameter list is passed to both queries.
                var dt2 = ReportSqlExecuter.GetTable(ConnectionString, ConnectionDriver, ConnectionDialect, rep.rep_sql2, pars);
                dt2.TableName = "table2";
                dt2 = RowColConvertHelper.TraceRowColConvert(rep, dt2);

                return new DataSet("dataset") { Tables = { dt, dt2 } };
            }

            return new DataTable { TableName = "report" };
        }

        /// <summary>
        /// 获取主报表及带子报表列表
        /// </summary>
        public List<EntityReport> Report_GetWithSubReport(string rep_name)
        {
            // Sub-reports are looked up by stored name prefix, not by files on disk.
            svcReportService svc = new svcReportService();            
            return svc.Report_GetWithSubReport(rep_name);
        }
        #endregion

        #region 模板
        /// <summary>
        /// Saving goes through BIZReportTemplate, which updates or inserts and then clears the
        /// template cache.
        /// </summary>
        public void Template_Upload(EntityRepTemplate tmp)
        {
            svcReportService svc = new svcReportService();
            svc.Template_Upload(tmp);
        }

        public List<EntityRepTemplate> Template_GetAll()
        {
            svcReportService svc = new svcReportService();
            return svc.Template_GetAll();
        }

        public List<EntityRepTemplate> Template_Get(string rep_name)
        {
            svcReportService svc = new svcReportService();
            return svc.Template_Get(rep_name);
        }
        #endregion
    }
}
