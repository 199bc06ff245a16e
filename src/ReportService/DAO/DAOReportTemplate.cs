/*
 * SQL Server access to the SYS_REPORT_TEMPLATE table. Reads map rows to EntityRepTemplate through
 * EntityHelper, and writes pass whole entities. Existence is tested by report, series and version.
 * Positional "?" placeholders are filled in the order the values are added.
 */
using System.Collections.Generic;
using EVDANO.DAC;
using System.Data;

namespace EVDANO.Reports.DAO
{
    internal class DAOReportTemplate : ReportDAOBase, IDAOReportTemplate
    {
        public override ReportDBVersion DBVersion { get { return ReportDBVersion.SqlServer; } }

        #region IDAOReportTemplate 成员

        public List<EntityRepTemplate> ReadAll()
        {
            // Only templates whose report row exists and has del_flag 0 are returned, with the
            // highest version first.
            string sql = @"
select
	SYS_REPORT_TEMPLATE.*
from SYS_REPORT_TEMPLATE
	inner join SYS_REPORT on SYS_REPORT.rep_name = SYS_REPORT_TEMPLATE.rep_name
where SYS_REPORT.del_flag = 0
order by tmp_verison desc";
            return GetEntityHelper().SelectMany<EntityRepTemplate>(sql);
        }
        #endregion

        public List<EntityRepTemplate> Read(string rep_name)
        {
            // Unlike ReadAll, this ignores the report's del_flag and applies no ordering.
            string sql = "select * from SYS_REPORT_TEMPLATE where rep_name = ?";
            var eh = this.GetEntityHelper();
            DbCommandEx cmd = eh.CreateCommandEx(sql);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);

            return eh.SelectMany<EntityRepTemplate>(cmd);
        }

        public void Create(EntityRepTemplate template)
        {
            GetEntityHelper().Insert(template);
        }

        public void Update(EntityRepTemplate template)
        {
            GetEntityHelper().Update(template);
        }

        public void Delete(EntityRepTemplate template)
        {
            GetEntityHelper().Delete(template);
        }

        public bool Exist(string rep_name, string ser_name, int version)
        {
            // "top 1 1" returns one constant row when a match exists. The check relies on
            // ExecuteScalar giving null when no row comes back. The three values must be added in
            // the same order as the placeholders.
            string sql = "select top 1 1 from SYS_REPORT_TEMPLATE where rep_name = ? and tmp_sername = ? and tmp_verison = ?";
            var sqlHelper = GetSqlHelper();
            DbCommandEx cmd = sqlHelper.CreateCommandEx(sql);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);
            cmd.AddParameterValue(ser_name, System.Data.DbType.String);
            cmd.AddParameterValue(version, System.Data.DbType.Int32);

            return sqlHelper.ExecuteScalar(cmd) != null;
        }
    }

}
