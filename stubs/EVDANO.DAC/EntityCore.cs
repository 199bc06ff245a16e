// 代用品（stand-in）：EVDANO 框架的实体映射 EVDANO.DAC.EntityCore，原框架在此无法获得。
using System;
using System.Data;

namespace EVDANO.DAC.EntityCore
{
    /// <summary>
    /// 实体操作类型
    /// </summary>
    [Flags]
    public enum EnumEntityCRUDType
    {
        Add = 1,
        Modify = 2
    }

    /// <summary>
    /// 实体对应的表
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityTableMappingAttribute : Attribute
    {
        public string TableName { get; set; }

        public string Display { get; set; }

        public bool UseDefaultSchema { get; set; }
    }

    /// <summary>
    /// 属性对应的列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropMappingAttribute : Attribute
    {
        public string DBColumnName { get; set; }

        public DbType DbType { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsDBGenerate { get; set; }
    }

    /// <summary>
    /// 按操作类型写入当前时间
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropDateTimeNowAttribute : Attribute
    {
        public EntityPropDateTimeNowAttribute(EnumEntityCRUDType crudType)
        {
            this.CRUDType = crudType;
        }

        public EnumEntityCRUDType CRUDType { get; private set; }
    }

    /// <summary>
    /// 由指定属性生成拼音简码
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropSpellCodeGenerateAttribute : Attribute
    {
        public EntityPropSpellCodeGenerateAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// 由指定属性生成五笔简码
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropWBCodeGenerateAttribute : Attribute
    {
        public EntityPropWBCodeGenerateAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// 实体分析
    /// </summary>
    public static class EntityAnaliser
    {
        /// <summary>
        /// 默认架构前缀（如 "HIS."），默认为空
        /// </summary>
        public static string DefaultSchema
        {
            get { return string.Empty; }
        }
    }
}
