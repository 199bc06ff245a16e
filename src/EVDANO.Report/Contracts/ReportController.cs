/*
 * Abstract builder that holds a report's data source, name and design object. It keeps keyed
 * sub-reports, their relations and a list of appended controllers for subclasses to fill.
 * BuildReport produces the PreparedReport through the subclass's BuildPreparedReport.
 */
using System.Collections.Generic;

namespace EVDANO.Reports
{
    /// <summary>
    /// 一个报表控制器, 报表控制器用来绑定数据到报表中，也可以添加子报表，是报表的生成器
    /// </summary>
    public abstract class ReportController
    {
        /// <summary>
        /// The three collections are created empty for each instance, and only subclasses read or
        /// fill them.
        /// </summary>
        protected Dictionary<string, ReportController> SubReport = new Dictionary<string, ReportController>();

        protected Dictionary<string, ReportRelation> InnerReportRelation = new Dictionary<string, ReportRelation>();

        protected List<ReportController> AppendedReport = new List<ReportController>();
        /// <summary>
        /// 报表数据源
        /// </summary>
        public virtual object DataSource { get; set; }
        /// <summary>
        /// 报表名称
        /// </summary>
        public virtual string ReportName { get; set; }
        /// <summary>
        /// 报表对象，报表数据设计的对象
        /// </summary>
        protected abstract object RepObj { get;  set; }
        /// <summary>
        /// Reads and writes go straight to the subclass's RepObj. The setter is internal, so only
        /// this assembly can swap the design object.
        /// </summary>
        public object ReportObject { get { return this.RepObj; } internal set { this.RepObj = value; } }
        protected abstract PreparedReport BuildPreparedReport();

        public PreparedReport BuildReport() {
            return BuildPreparedReport();
        }

        public abstract void AddSubReport(string key, ReportController subReportController, ReportRelation relation) ;

        public abstract void AppendReport(ReportController repController);
        public abstract void SaveTemplate(string path);
    }
}
