/*
 * Maps one row of SYS_REPORT_TEMPLATESERIES, which describes a data series by name, remark, sort
 * order and enabled flag. None of its mapped properties is marked as a primary key.
 */
using EVDANO.DAC.EntityCore;
using System;
using System.Data;

namespace EVDANO.Reports
{
    /// <summary>
    /// 报表模板数据系列
    /// </summary>
     [EntityTableMapping(TableName = "SYS_REPORT_TEMPLATESERIES", Display = "SYS_REPORT_TEMPLATESERIES", UseDefaultSchema = true)]
     [Serializable]
    public class EntityReportSeries : ICloneable
    {
         /// <summary>
         /// 默认构造
         /// </summary>
         public EntityReportSeries()
        {
            // New series start with ser_enabled set to 1.
            ser_enabled = 1;
        }
        /// <summary>
        /// 数据源名称
        /// </summary>
        [EntityPropMapping(DBColumnName = "ser_name", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string ser_name { get; set; }
        /// <summary>
        /// 数据集简述
        /// </summary>
        [EntityPropMapping(DBColumnName = "ser_remark", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string ser_remark { get; set; }
        /// <summary>
        /// 排列顺序
        /// </summary>
        [EntityPropMapping(DBColumnName = "sort_order", DbType = DbType.Int32, IsPrimaryKey = false, IsDBGenerate = false)]
        public int sort_order { get; set; }
        /// <summary>
        /// 停用
        /// </summary>
        [EntityPropMapping(DBColumnName = "ser_enabled", DbType = DbType.Int32, IsPrimaryKey = false, IsDBGenerate = false)]
        public int ser_enabled { get; set; }



        #region ICloneable 成员
        /// <summary>
        /// 本实体的克隆函数
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy. Every field here is a string or an int, so the clone shares no
            // mutable state with the original.
            return MemberwiseClone();
        }

        #endregion
    }
}
