using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 报表系统
    /// </summary>
    public enum EnumReportSystem
    {
        XtraReport = 0,
        FastReport = 1,
        /// <summary>
        /// Obsolete with error set to true makes any use of this member a compile error. The member
        /// is kept so its number is not given to a new name.
        /// </summary>
        [Obsolete("不实现",true)]
        DataWindow = 2,
        JPG = 3,
        [Obsolete("不实现", true)]
        PDF = 4,
        [Obsolete("不实现", true)]
        CrystalReport = 5,
    }

    /// <summary>
    /// 模板版本类型
    /// </summary>
    public enum EnumReportTempVersionType
    {
        /// <summary>
        /// 单版本
        /// </summary>
        Single = 0,
        /// <summary>
        /// 多版本
        /// </summary>
        Multiple = 1
    }

    /// <summary>
    /// 报表部署模式
    /// </summary>
    public enum EnumReportDeployMode
    {
        /// <summary>
        /// 远程模式
        /// </summary>
        Remote = 0,
        /// <summary>
        /// 本地模式
        /// </summary>
        Local = 1,
        /// <summary>
        /// 轻量模式
        /// </summary>
        Lite = 2
    }
}
