/*
 * Reads every row of SYS_REPORT_SERIES in ascending sort_order. BIZTemplateSeries then adds its
 * default series in front of them.
 */
using System.Collections.Generic;
using EVDANO.Reports;
using EVDANO.DAC;
using EVDANO.Common;

namespace EVDANO.Reports.DAO
{
    internal class DAOTemplateSeries : ReportDAOBase, IDAOTemplateSeries
    {
        #region IDAOTemplateSeries 成员

        public List<EntityReportSeries> ReadAll()
        {
            string sql = "select * from SYS_REPORT_SERIES order by sort_order";

            return GetEntityHelper().SelectMany<EntityReportSeries>(sql);
        }

        #endregion

        /// <summary>
        /// Declares SQL Server as the database this DAO targets.
        /// </summary>
        public override ReportDBVersion DBVersion
        {
            get { return ReportDBVersion.SqlServer; }
        }
    }
}
