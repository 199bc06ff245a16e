/*
 * SQL Server data access for report definitions in SYS_REPORT, built on ReportDAOSimpleCRUD, with
 * positional ? parameters bound in the order they are added to each DbCommandEx. Removal is a soft
 * delete that sets del_flag. The list queries skip flagged rows, but the single-name lookups do
 * not. The report SQL text is left out of the list queries and fetched on its own through ReadSql.
 */
using EVDANO.DAC;
using System;
using System.Collections.Generic;

namespace EVDANO.Reports.DAO
{
    /// <summary>
    /// 报表管理的数据库访问对象（SqlServer版）
    /// </summary>
    class DAOReport : ReportDAOSimpleCRUD<EntityReport>, IDAOReport
    {
        /// <summary>
        /// 查询出所有对象
        /// </summary>
        public override List<EntityReport> ReadAll()
        {
            // The column list leaves out rep_sql, so entities from this query carry no SQL text;
            // ReadSql fetches it. Oldest reports come first.
            string sqlSelect = @"
select
    rep_name, rep_versiontype, conn_id, rep_param, del_flag, sort_order, pycode, wbcode, create_time, lastupdate_time, sys_default,rep_desc
from SYS_REPORT where del_flag = 0 order by create_time";

            EntityHelper helper = GetEntityHelper();
            return helper.SelectMany<EntityReport>(sqlSelect);
        }

        /// <summary>
        /// 根据指定的报表名称查询出报表的SQL语句
        /// </summary>       
        public string ReadSql(string rep_name)
        {            
            string sqlSelect = @"select rep_sql from SYS_REPORT where rep_name = ?";

            SqlHelper helper = GetSqlHelper();
            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);
            object obj = helper.ExecuteScalar(cmd);
            // When no row matches, an empty string is returned instead of null.
            if (obj == null)
            {
                return string.Empty;
            }

            return obj.ToString();
        }

        /// <summary>
        /// 从数据库中删除指定的对象
        /// </summary>
        public void Delete(string rep_name)
        {
            SqlHelper helper = GetSqlHelper();
            // This is a soft delete: the row stays, and ExistReportCode still reports the name as
            // existing.
            string sqlDelete = @"update SYS_REPORT set del_flag = 1 where rep_name = ?";
            DbCommandEx cmd = helper.CreateCommandEx(sqlDelete);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);

            helper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 根据报表名称从数据库中读取指定的对象
        /// </summary>
        public EntityReport Read(string rep_name)
        {
            EntityHelper helper = GetEntityHelper();
            // Matches on the name alone, so a soft-deleted report is still returned.
            string sqlSelect = @"
select
    top 1 *
from SYS_REPORT where rep_name = ?";

            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);

            return helper.SelectSingle<EntityReport>(cmd);
        }

        /// <summary>
        /// 根据报表名称从数据库中读取指定的对象集合
        /// </summary>        
        public List<EntityReport> ReadByPrefix(string rep_name)
        {
            EntityHelper helper = GetEntityHelper();
            string sqlSelect = @"
select
    rep_name, rep_versiontype, conn_id, rep_param, del_flag, sort_order, pycode, wbcode, create_time, lastupdate_time, sys_default,rep_desc
from SYS_REPORT where (rep_name = ? or rep_name like ? ) and del_flag=0 order by rep_name";

            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);
            // In SQL Server LIKE, [_] matches a literal underscore, so for Sales the pattern
            // matches Sales_A but not SalesA; the first parameter adds the exact name. Results are
            // sorted by name.
            cmd.AddParameterValue(rep_name + "[_]%", System.Data.DbType.String);

            return helper.SelectMany<EntityReport>(cmd);
        }

        /// <summary>
        /// 判断是否已经存在指定的报表名称
        /// </summary>
        public bool ExistReportCode(string rep_name)
        {
            SqlHelper helper = GetSqlHelper();
            string sqlSelect = @"select top 1 1 from  SYS_REPORT where rep_name = ?";
            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);

            // Any row counts as existing, whether it is deleted or not.
            return helper.ExecuteScalar(cmd) != null;
        }

        /// <summary>
        /// 获取当前对象支持的数据库类型
        /// </summary>
        public override ReportDBVersion DBVersion
        {
            get { return ReportDBVersion.SqlServer; }
        }
    }
}
