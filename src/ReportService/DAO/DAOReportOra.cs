/*
 * Oracle versions of the report, template and series data-access objects. DAOReportOra runs the
 * same queries on SYS_REPORT as the SQL Server class, but takes the table name from the entity
 * mapping and marks the underscore with an explicit ESCAPE clause. DAOReportTemplateOra reads and
 * writes SYS_REPORT_TEMPLATE. When the configured driver is OleDb, its reads and updates go
 * through a second EntityHelper built from ConnectionString2 with the OracleDataClient driver,
 * while deletes use the default helper. DAOTemplateSeriesOra lists SYS_REPORT_SERIES. All three
 * report ReportDBVersion.Oracle.
 */
using EVDANO.DAC;
using EVDANO.DAC.EntityCore;
using System;
using System.Collections.Generic;

namespace EVDANO.Reports.DAO
{
    /// <summary>
    /// 报表管理的数据库访问对象（Oracle版）
    /// </summary>
    class DAOReportOra : ReportDAOSimpleCRUD<EntityReport>, IDAOReport
    {

        /// <summary>
        /// 查询出所有对象
        /// </summary>
        public override List<EntityReport> ReadAll()
        {
            // TableName is taken from the EntityReport mapping rather than a literal, and rep_sql
            // is again left out of the columns.
            string sqlSelect = @"
select
    rep_name, rep_versiontype, conn_id, rep_param, del_flag, sort_order, pycode, wbcode, create_time, lastupdate_time, sys_default,rep_desc
from " + TableName + " where del_flag = 0 order by create_time";
            
            EntityHelper helper = GetEntityHelper();
            return helper.SelectMany<EntityReport>(sqlSelect);
        }

        /// <summary>
        /// 根据指定的报表名称查询出报表的SQL语句
        /// </summary>
        public string ReadSql(string rep_name)
        {
            string sqlSelect = @"select rep_sql from " + TableName + " where rep_name = ?";
            
            SqlHelper helper = GetSqlHelper();
            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);
            object obj = helper.ExecuteScalar(cmd);
            // When no row matches, an empty string is returned.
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
            string sqlDelete = @"update " + TableName + " set del_flag = 1 where rep_name = ?";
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
            // There is no row limit here, unlike the SQL Server version, and the query ignores
            // del_flag.
            string sqlSelect = @"
select
     *
from " + TableName + " where rep_name = ?";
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
            // ESCAPE '\' makes \_ match a literal underscore in the LIKE pattern.
            string sqlSelect = @"
select
    rep_name, rep_versiontype, conn_id, rep_param, del_flag, sort_order, pycode, wbcode, create_time, lastupdate_time, sys_default,rep_desc
from " + TableName + @" where (rep_name = ? or rep_name like ? escape '\' ) and del_flag=0 order by rep_name";

            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);
            // The C# literal "\\_%" becomes \_%, so for Sales the pattern is Sales\_%, which
            // matches Sales_A but not SalesA.
            cmd.AddParameterValue(rep_name + "\\_%", System.Data.DbType.String);

            return helper.SelectMany<EntityReport>(cmd);
        }

        /// <summary>
        /// 判断是否已经存在指定的报表名称
        /// </summary>
        public bool ExistReportCode(string rep_name)
        {
            SqlHelper helper = GetSqlHelper();
            // Selects the name itself; any non-null scalar, including one from a soft-deleted row,
            // means the name exists.
            string sqlSelect = @"select rep_name from  " + TableName + " where rep_name = ?";
            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);

            return helper.ExecuteScalar(cmd) != null;
        }

        /// <summary>
        /// 获取当前对象支持的数据库类型
        /// </summary>
        public override ReportDBVersion DBVersion
        {
            get { return ReportDBVersion.Oracle; }
        }

    }

    /// <summary>
    /// 报表模板的数据库访问对象(Oracle版）
    /// </summary>
    class DAOReportTemplateOra : ReportDAOBase, IDAOReportTemplate
    {

        /// <summary>
        /// 读取所有模板信息
        /// </summary>
        public List<EntityRepTemplate> ReadAll()
        {
            string sqlCommond;
            // With OleDb configured, reads go through a separate EntityHelper on ConnectionString2
            // with the OracleDataClient driver and Oracle dialect; otherwise the default helper is
            // used. Both branches run the same query.
            if (ReportDAOConfig.Driver == DAC.EnumDbDriver.OleDb)
            {
                // Only templates whose report is not soft-deleted are returned, highest
                // tmp_verison first. The {0} schema text is placed directly before the table name,
                // with no separator added.
                sqlCommond = string.Format(@"
select
	t.*
from {0}SYS_REPORT_TEMPLATE t
	inner join {0}SYS_REPORT r on r.rep_name = t.rep_name
where r.del_flag = 0
order by tmp_verison desc", EntityAnaliser.DefaultSchema);
                return new EntityHelper(ReportDAOConfig.ConnectionString2, DAC.EnumDbDriver.OracleDataClient, DAC.EnumDialect.Oracle).SelectMany<EntityRepTemplate>(sqlCommond);
            }
            else
            {
                sqlCommond = string.Format(@"
select
	t.*
from {0}SYS_REPORT_TEMPLATE t
	inner join {0}SYS_REPORT r on r.rep_name = t.rep_name
where r.del_flag = 0
order by tmp_verison desc", EntityAnaliser.DefaultSchema);
                return GetEntityHelper().SelectMany<EntityRepTemplate>(sqlCommond);
            }
        }

        public List<EntityRepTemplate> Read(string rep_name)
        {
            string sqlCommond;
            DbCommandEx cmd;
            if (ReportDAOConfig.Driver == DAC.EnumDbDriver.OleDb)
            {
                // Returns every template row for the name, whatever its series or version, with no
                // check on the report's del_flag.
                sqlCommond = string.Format(@"select * from {0}SYS_REPORT_TEMPLATE where rep_name = ?", EntityAnaliser.DefaultSchema);
                EntityHelper helper = new EntityHelper(ReportDAOConfig.ConnectionString2, DAC.EnumDbDriver.OracleDataClient, DAC.EnumDialect.Oracle);
                cmd = helper.CreateCommandEx(sqlCommond);
                cmd.AddParameterValue(rep_name, System.Data.DbType.String);

                return helper.SelectMany<EntityRepTemplate>(cmd);
            }
            else
            {
                sqlCommond = string.Format(@"select * from {0}SYS_REPORT_TEMPLATE where rep_name = ?", EntityAnaliser.DefaultSchema);
                EntityHelper helper = GetEntityHelper();
                cmd = helper.CreateCommandEx(sqlCommond);
                cmd.AddParameterValue(rep_name, System.Data.DbType.String);

                return helper.SelectMany<EntityRepTemplate>(cmd);
            }
        }

        /// <summary>
        /// 添加一个报表模板对象
        /// </summary>
        public void Create(EntityRepTemplate template)
        {
            // Under OleDb the row is inserted through the default helper and then written again
            // through Update, which under OleDb uses the ConnectionString2 OracleDataClient
            // connection; other drivers do only the insert.
            if (ReportDAOConfig.Driver == DAC.EnumDbDriver.OleDb)
            {
                GetEntityHelper().Insert(template);
                this.Update(template);
            }
            else
            {
                GetEntityHelper().Insert(template);
            }
        }

        /// <summary>
        /// 更新到数据库中
        /// </summary>
        public void Update(EntityRepTemplate template)
        {
            if (ReportDAOConfig.Driver == DAC.EnumDbDriver.OleDb)
            {
                EntityHelper helper = new EntityHelper(ReportDAOConfig.ConnectionString2, DAC.EnumDbDriver.OracleDataClient, DAC.EnumDialect.Oracle);
                helper.Update(template);
            }
            else
            {
                GetEntityHelper().Update(template);
            }
        }

        /// <summary>
        /// Delete always uses the default helper, even under OleDb.
        /// </summary>
        public void Delete(EntityRepTemplate template)
        {
            GetEntityHelper().Delete(template);
        }

        /// <summary>
        /// 判断是否已经存在指定的报表名称的模板
        /// </summary>
        public bool Exist(string rep_name, string ser_name, int version)
        {
            // A template is found by the triple of report name, series name and version. The three
            // parameters are added in the same order as the ? placeholders.
            string sqlSelect = string.Format(@"select rep_name from {0}SYS_REPORT_TEMPLATE where rep_name = ? and tmp_sername = ? and tmp_verison = ? ", EntityAnaliser.DefaultSchema);

            SqlHelper helper = GetSqlHelper();
            DbCommandEx cmd = helper.CreateCommandEx(sqlSelect);
            cmd.AddParameterValue(rep_name, System.Data.DbType.String);
            cmd.AddParameterValue(ser_name, System.Data.DbType.String);
            cmd.AddParameterValue(version, System.Data.DbType.Int32);


            return helper.ExecuteScalar(cmd) != null;
        }

        /// <summary>
        /// 获取当前对象支持的数据库类型
        /// </summary>
        public override ReportDBVersion DBVersion
        {
            get { return ReportDBVersion.Oracle; }
        }

    }

    /// <summary>
    /// 模板系列的数据访问对象（oracle版）
    /// </summary>
    class DAOTemplateSeriesOra : ReportDAOBase, IDAOTemplateSeries
    {
        /// <summary>
        /// 读取所有模板系列
        /// </summary>
        public List<EntityReportSeries> ReadAll()
        {
            // Series come back ordered by sort_order.
            string sqlCommond = string.Format(@"select * from {0}SYS_REPORT_SERIES order by sort_order", EntityAnaliser.DefaultSchema);
            EntityHelper helper = GetEntityHelper();

            return helper.SelectMany<EntityReportSeries>(sqlCommond);
        }

        /// <summary>
        /// 获取当前对象支持的数据库类型
        /// </summary>
        public override ReportDBVersion DBVersion
        {
            get { return ReportDBVersion.Oracle; }
        }

    }
}
