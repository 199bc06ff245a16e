/*
 * Maps one row of SYS_REPORT, the list of defined reports. A report's code, rep_name, is the only
 * key column, mapped here as DbType.String, whereas the template entity maps the same name as
 * AnsiString. The remaining columns hold the description, a template type number, two data source
 * texts, parameters, a connection code or XML file name, a disabled flag, a sort order and a
 * system default flag. pycode and wbcode carry generation attributes that point at rep_name.
 * create_time carries the now-timestamp attribute for Add only. lastupdate_time is nullable and
 * carries it for Modify only, so a row that has never been modified can hold no value there.
 */
using EVDANO.DAC.EntityCore;
using System;
using System.Data;

namespace EVDANO.Reports
{
    [EntityTableMapping(TableName = "SYS_REPORT", Display = "SYS_REPORT", UseDefaultSchema = true)]
    [Serializable]
    public class EntityReport
    {
        /// <summary>
        /// Display text is the report code, so list controls show rep_name. It is null when
        /// rep_name is unset.
        /// </summary>
        public override string ToString()
        {
            return this.rep_name;
        }
        public EntityReport()
        {
            // New reports start with template type 0.
            rep_versiontype = 0;
        }

        /// <summary>
        /// Unlike every other property here, this one has no EntityPropMapping attribute. It holds
        /// a selection state on the object itself.
        /// </summary>
        public bool selected { get; set; }
        /// <summary>
        /// 报表编码
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_name", DbType=DbType.String,IsPrimaryKey=true,IsDBGenerate=false)]
        public string rep_name { get; set; }
        /// <summary>
        /// 报表名称
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_desc", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string rep_desc { get; set; }
        /// <summary>
        /// 报表模板类型
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_versiontype", DbType = DbType.Int32, IsPrimaryKey = false, IsDBGenerate = false)]
        public int rep_versiontype { get; set; }
        /// <summary>
        /// 报表数据源
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_sql", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string rep_sql { get; set; }
        /// <summary>
        ///  报表子数据源
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_sql2", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string rep_sql2 { get; set; }
        /// <summary>
        /// 报表参数
        /// </summary>
        [EntityPropMapping(DBColumnName = "rep_param", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string rep_param { get; set; }
        /// <summary>
        /// 连接编码或者是XML文件名
        /// </summary>
        [EntityPropMapping(DBColumnName = "conn_id", DbType = DbType.String, IsPrimaryKey = false, IsDBGenerate = false)]
        public string conn_id { get; set; }
        /// <summary>
        /// 停用
        /// </summary>
        [EntityPropMapping(DBColumnName = "del_flag", DbType = DbType.Int32, IsPrimaryKey = false, IsDBGenerate = false)]
        public int del_flag { get; set; }
        /// <summary>
        /// 拼音简写
        /// </summary>
        [EntityPropMapping(DBColumnName = "pycode", DbType = DbType.AnsiString, IsPrimaryKey = false, IsDBGenerate = false)]
        [EntityPropSpellCodeGenerate("rep_name")]
        public string pycode { get; set; }
        /// <summary>
        /// 五笔简写
        /// </summary>
        [EntityPropMapping(DBColumnName = "wbcode", DbType = DbType.AnsiString, IsPrimaryKey = false, IsDBGenerate = false)]
        [EntityPropWBCodeGenerate("rep_name")]
        public string wbcode { get; set; }
        /// <summary>
        /// 排列顺序
        /// </summary>
        [EntityPropMapping(DBColumnName = "sort_order", DbType = DbType.Int32, IsPrimaryKey = false, IsDBGenerate = false)]
        public int sort_order { get; set; }
        /// <summary>
        /// 建档日期
        /// </summary>
        [EntityPropMapping(DBColumnName = "create_time", DbType = DbType.DateTime, IsPrimaryKey = false, IsDBGenerate = false)]
        [EntityPropDateTimeNowAttribute(EnumEntityCRUDType.Add)]
        public DateTime create_time { get; set; }


        /// <summary>
        /// 修改时间
        /// </summary>
        [EntityPropMapping(DBColumnName = "lastupdate_time", DbType = DbType.DateTime, IsPrimaryKey = false, IsDBGenerate = false)]
        [EntityPropDateTimeNowAttribute(EnumEntityCRUDType.Modify)]
        public DateTime? lastupdate_time { get; set; }


        /// <summary>
        /// 系统默认
        /// </summary>
        [EntityPropMapping(DBColumnName = "sys_default", DbType = DbType.Int32, IsPrimaryKey = false, IsDBGenerate = false)]
        public int sys_default { get; set; }
    }
}
