using System.Collections.Generic;
using System.Data;
namespace EVDANO.Reports
{
    /// <summary>
    /// 报表服务契约
    /// </summary>
    public interface IReportService : IReportManagerDAC, System.IDisposable
    {
    }

    /// <summary>
    /// Implemented by svcReportService (database), LocalReportDataAccess (in-process service) and
    /// LiteReportDataAccess (files in a folder). Each names its result tables differently.
    /// GetReportMutDataSource returns either a DataTable or a DataSet, so callers must check the
    /// type.
    /// </summary>
    public interface IReportManagerDAC
    {
        #region 提供报表管理工具相关服务
        /// <summary>
        /// 获取服务端全部报表
        /// </summary>
        List<EntityReport> Report_GetAll();

        /// <summary>
        /// 获取主报表及带子报表列表
        /// </summary>
        List<EntityReport> Report_GetWithSubReport(string rep_name);

        /// <summary>
        /// 获取报表的Sql
        /// </summary>
        string Report_GetSql(string rep_name);

        /// <summary>
        /// 删除报表
        /// </summary>
        /// <param name="rep_name">报表名称</param>
        void Report_Delete(string rep_name);

        /// <summary>
        /// 保存单个报表相关信息
        /// </summary>
        void Report_Save(EntityReport rep);

        /// <summary>
        /// 获取报表系列相关信息
        /// </summary>
        List<EntityReportSeries> ReportSer_GetAll();

        /// <summary>
        /// 取报表SQL数据源
        /// </summary>
        DataTable GetReportDataSource(string rep_name, List<ReportSqlParameter> pars);

        /// <summary>
        /// 取报表SQL数据源集合
        /// </summary>
        object GetReportMutDataSource(string rep_name, List<ReportSqlParameter> pars);

        #endregion

        #region 模板管理相关服务
        /// <summary>
        /// 上传单个模板相关信息，如果存在则更新之
        /// </summary>
        void Template_Upload(EntityRepTemplate tmp);

        /// <summary>
        /// 获取全部模板相关信息
        /// </summary>
        List<EntityRepTemplate> Template_GetAll();

        /// <summary>
        /// 获取单个报表的模板列表
        /// </summary>
        List<EntityRepTemplate> Template_Get(string rep_name);

        #endregion
    }
}
