/*
 * Exported as the IReportService implementation. Each contract method creates a business object
 * (BIZReport, BIZTemplateSeries or BIZReportTemplate) and forwards the call. The data source
 * methods load the report definition and run its SQL on the connection from ReportConfig. When
 * rep_sql contains "<--name-->" markers, ExecMutSql splits it into named sections, runs each as
 * its own query and collects the results in one DataSet.
 */
using System;
using System.Data;
using EVDANO.Common;
using EVDANO.DAC;
using EVDANO.Common.MEF;

namespace EVDANO.Reports.Implement
{
    /// <summary>
    /// Exported under the IReportService contract type.
    /// </summary>
    [Export(typeof(IReportService))]
    public class svcReportService : IReportService
    {

        #region IReportService 成员

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #region 报表
        public System.Collections.Generic.List<EntityReport> Report_GetAll()
        {
            BIZReport bizReport = new BIZReport();
            return bizReport.GetAll();
        }

        /// <summary>
        /// Sub-reports are found by name prefix among the stored reports.
        /// </summary>
        public System.Collections.Generic.List<EntityReport> Report_GetWithSubReport(string rep_name)
        {
            BIZReport bizReport = new BIZReport();
            return bizReport.GetByPrefix(rep_name);
        }

        public string Report_GetSql(string rep_name)
        {
            BIZReport bizReport = new BIZReport();
            return bizReport.GetReportSql(rep_name);
        }

        public void Report_Delete(string rep_name)
        {
            BIZReport bizReport = new BIZReport();
            bizReport.Delete(rep_name);
        }

        public void Report_Save(EntityReport rep)
        {
            BIZReport bizReport = new BIZReport();
            bizReport.Save(rep);
        }

        /// <summary>
        /// The returned list starts with the built-in default series added by BIZTemplateSeries.
        /// </summary>
        public System.Collections.Generic.List<EntityReportSeries> ReportSer_GetAll()
        {
            Business.BIZTemplateSeries bizSerie = new EVDANO.Reports.Business.BIZTemplateSeries();
            return bizSerie.GetAll();
        }

        public DataTable GetReportDataSource(string rep_name, System.Collections.Generic.List<ReportSqlParameter> pars)
        {
            BIZReport bizRep = new BIZReport();
            EntityReport rep = bizRep.Get(rep_name);
            // A missing report or an empty rep_sql gives an empty table named "report".
            if (rep != null && string.IsNullOrEmpty(rep.rep_sql) == false)
            {
                if (rep.rep_sql.Contains("<--") == false)
                {
                    DataTable dt = ReportSqlExecuter.GetTable(ReportConfig.ReportConnectionString, ReportConfig.ReportConnectionDriver, ReportConfig.ReportConnectionDialect, rep.rep_sql, pars);
                    dt = RowColConvertHelper.TraceRowColConvert(rep, dt);
                    return dt;
                }
                else
                {
                    // Only one table can be returned here. Tables[0] is always ExecMutSql's
                    // "hospital" placeholder, so index 1 holds the first section. For
                    // "<--main-->select 1" the set is "hospital" and "main", and "main" is
                    // returned. If no marker matches the pattern, only the placeholder exists and
                    // null is returned.
                    System.Data.DataSet ds = this.ExecMutSql(rep, pars);
                    if (ds.Tables.Count > 1)
                        return ds.Tables[1];
                    else
                        return null;
                }
            }
            return new DataTable { TableName = "report" };
        }

        /// <summary>
        /// The result depends on the definition. A single SQL without markers gives a DataTable. A
        /// single SQL with markers gives the DataSet from ExecMutSql. Two SQL texts give DataSet
        /// "dataset" with "table" and "table2", where markers are not processed. Anything else
        /// gives an empty "report" table.
        /// </summary>
        public object GetReportMutDataSource(string rep_name, System.Collections.Generic.List<ReportSqlParameter> pars)
        {
            BIZReport bizRep = new BIZReport();
            EntityReport rep = bizRep.Get(rep_name);

            //单sql
            if (rep != null && string.IsNullOrEmpty(rep.rep_sql) == false
                            && string.IsNullOrEmpty(rep.rep_sql2) == true)
            {
                if (rep.rep_sql.Contains("<--") == false)
                {
                    DataTable dt = ReportSqlExecuter.GetTable(ReportConfig.ReportConnectionString, ReportConfig.ReportConnectionDriver, ReportConfig.ReportConnectionDialect, rep.rep_sql, pars);
                    dt = RowColConvertHelper.TraceRowColConvert(rep, dt);
                    return dt;
                }
                else
                    return this.ExecMutSql(rep, pars);
            }

            //双sql
            if (rep != null && string.IsNullOrEmpty(rep.rep_sql) == false
                            && string.IsNullOrEmpty(rep.rep_sql2) == false)
            {
                DataTable dt = ReportSqlExecuter.GetTable(ReportConfig.ReportConnectionString, ReportConfig.ReportConnectionDriver, ReportConfig.ReportConnectionDialect, rep.rep_sql, pars);
                // The first table is named "table" here, while LocalReportDataAccess uses
                // "table1". The name is set before conversion.
                dt.TableName = "table";
                dt = RowColConvertHelper.TraceRowColConvert(rep, dt);

                DataTable dt2 = ReportSqlExecuter.GetTable(ReportConfig.ReportConnectionString, ReportConfig.ReportConnectionDriver, ReportConfig.ReportConnectionDialect, rep.rep_sql2, pars);
                dt2.TableName = "table2";
                dt2 = RowColConvertHelper.TraceRowColConvert(rep, dt2);

                return new DataSet("dataset") { Tables = { dt, dt2 } };
            }

            return new DataTable { TableName = "report" };
        }


        /// <summary>
        /// The pattern matches markers made of word characters between "&lt;--" and "--&gt;". Split
        /// returns the text before the first marker, then the text after each marker. Removing the
        /// leading piece aligns piece i with match i. For "&lt;--head--&gt;select
        /// 1&lt;--body--&gt;select 2", "select 1" becomes table "head" and "select 2" becomes
        /// "body". Every section runs with the full parameter list.
        /// </summary>
        private DataSet ExecMutSql(EntityReport rep, System.Collections.Generic.List<ReportSqlParameter> pars)
        {
            DataSet ds = new DataSet("dataset");

            #region 补充个医院表，以免有些报表没中间表取不到参数
            // The placeholder table has one column, "hospital", and no rows, and it is always the
            // first table in the set.
            DataTable dtHP = new DataTable("hospital"); dtHP.Columns.Add("hospital");
            ds.Tables.Add(dtHP);
            #endregion

            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"<--\w*-->");
            System.Text.RegularExpressions.MatchCollection matches = r.Matches(rep.rep_sql);
            System.Collections.Generic.List<string> lstsql = new System.Collections.Generic.List<string>(r.Split(rep.rep_sql));

            lstsql.RemoveAt(0);

            for (int i = 0; i < lstsql.Count; i++)
            {
                DataTable dt = ReportSqlExecuter.GetTable(ReportConfig.ReportConnectionString, ReportConfig.ReportConnectionDriver, ReportConfig.ReportConnectionDialect, lstsql[i], pars);
                // The table name is the marker text without its arrows, so "<--body-->" becomes
                // "body".
                dt.TableName = matches[i].Value.Replace("<--", "").Replace("-->", "");
                dt = RowColConvertHelper.TraceRowColConvert(rep, dt);
                ds.Tables.Add(dt);
            }

            return ds;
        }

        #endregion

        #region 模板
        /// <summary>
        /// BIZReportTemplate.Save updates or inserts by report, series and version, then clears the
        /// template cache.
        /// </summary>
        public void Template_Upload(EntityRepTemplate tmp)
        {
            BIZReportTemplate bizTem = new BIZReportTemplate();
            bizTem.Save(tmp);
        }

        public System.Collections.Generic.List<EntityRepTemplate> Template_GetAll()
        {
            BIZReportTemplate bizTem = new BIZReportTemplate();
            return bizTem.GetAll();
        }

        public System.Collections.Generic.List<EntityRepTemplate> Template_Get(string rep_name)
        {
            BIZReportTemplate bizTem = new BIZReportTemplate();
            return bizTem.Get(rep_name);
        }
        #endregion

        #endregion
    }
}
