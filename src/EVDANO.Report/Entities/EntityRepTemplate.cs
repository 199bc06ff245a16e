/*
 * Maps one row of SYS_REPORT_TEMPLATE, which stores a saved report template. The row is keyed by
 * the combination of rep_name, tmp_sername and tmp_verison, so one report name can have several
 * series and versions. It holds the template bytes and the report system's name as a string.
 */
using EVDANO.DAC.EntityCore;
using System;
using System.Data;

namespace EVDANO.Reports
{
    /// <summary>
    /// 报表模板数据
    /// </summary>
    [EntityTableMapping(TableName = "SYS_REPORT_TEMPLATE", Display = "SYS_REPORT_TEMPLATE", UseDefaultSchema = true)]
    [Serializable]
    public class EntityRepTemplate : ICloneable
    {
        /// <summary>
        /// 默认构造
        /// </summary>
        public EntityRepTemplate()
        {
            // New rows default to the XtraReport system, stored as the enum member's name text,
            // and to version 0.
            tmp_repsystem = EnumReportSystem.XtraReport.ToString();
            tmp_verison = 0;
        }
        /// <summary>
        /// 报表编码
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_name", DbType = DbType.AnsiString, IsPrimaryKey = true, IsDBGenerate = false)]
        public string rep_name { get; set; }
        /// <summary>
        /// 数据集名称
        /// </summary>
        [EntityPropMapping(DBColumnName = "tmp_sername", DbType = DbType.AnsiString, IsPrimaryKey = true, IsDBGenerate = false)]
        public string tmp_sername { get; set; }
        /// <summary>
        /// 模板版本
        /// </summary>
        [EntityPropMapping(DBColumnName = "tmp_verison", DbType = DbType.Int32, IsPrimaryKey = true, IsDBGenerate = false)]
        public int tmp_verison { get; set; }
        /// <summary>
        /// 报表系统
        /// </summary>
        [EntityPropMapping(DBColumnName = "tmp_repsystem", DbType = DbType.AnsiString, IsPrimaryKey = false, IsDBGenerate = false)]
        public string tmp_repsystem { get; set; }
        /// <summary>
        /// 模板内容
        /// </summary>
        [EntityPropMapping(DBColumnName = "tmp_template", DbType = DbType.Binary, IsPrimaryKey = false, IsDBGenerate = false)]
        public byte[] tmp_template { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [EntityPropMapping(DBColumnName = "lastupdate_time", DbType = DbType.DateTime, IsPrimaryKey = false, IsDBGenerate = false)]
        [EntityPropDateTimeNowAttribute(EnumEntityCRUDType.Add | EnumEntityCRUDType.Modify)]
        public DateTime lastupdate_time { get; set; }

        /// <summary>
        /// 本实体的克隆函数
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone is a shallow copy: the clone and the original share the same
            // tmp_template byte array. Changing those bytes in place affects both objects;
            // assigning a new array to one does not.
            return MemberwiseClone();
        }
    }
}
