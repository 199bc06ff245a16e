/*
 * Lists the stored template series and puts a built-in default series in front of them, so the
 * returned list starts with a "默认" entry even when the table is empty.
 */
using System.Collections.Generic;
using EVDANO.Reports.DAO;

namespace EVDANO.Reports.Business
{
    /// <summary>
    /// 模板系列业务对象
    /// </summary>
    internal class BIZTemplateSeries
    {
        /// <summary>
        /// 获取全部模板系列
        /// </summary>
        public List<EntityReportSeries> GetAll()
        {
            var daoDataMap = ReportDAOCreator.CreateDataMap<IDAOTemplateSeries>();
            List<EntityReportSeries> result = daoDataMap.ReadAll();
            // Inserting at index 0 keeps the default first, whatever order the query gave the
            // stored rows.
            result.Insert(0, CreateDefaultSerie());
            return result;
        }

        /// <summary>
        /// A new default object is built on each call, and nothing here writes it to the store.
        /// </summary>
        private static EntityReportSeries CreateDefaultSerie()
        {
            return new EntityReportSeries
            {
                ser_name = "默认",
                ser_enabled = 1,
                sort_order = -9999, //多一个参数为了排在最前面           
                ser_remark = "系统预置默认模板系列"
            };
        }
    }
}
