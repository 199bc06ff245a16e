/*
 * Builds image-only reports on top of an ImageReportTemplate. DataSource goes straight to the
 * template, and reports added through AppendReport are collected until build time. At build time
 * the template's document is created, each appended controller is built and its pages are added,
 * and the result is wrapped in an ImagePreparedReport. Sub-reports and saving a template throw
 * NotSupportedException.
 */
using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 使用图片作为报表系统
    /// </summary>
    public class ImageReportController : ReportController
    {
        private ImageReportTemplate template = new ImageReportTemplate();

        protected override object RepObj
        {
            get { return this.template; }
            // The "as" cast stores null for anything that is not an ImageReportTemplate. Later
            // DataSource or build calls then have no template to use.
            set { this.template = value as ImageReportTemplate; }
        }

        /// <summary>
        /// 图片数据：含 byte[] 列 image 的 Table1
        /// </summary>
        public override object DataSource
        {
            get { return this.template.DataSource; }
            set { this.template.DataSource = value; }
        }

        /// <summary>
        /// Appended controllers are built one after another, each with its own BuildReport call.
        /// Each must yield an XtraReport as ReportObject; otherwise the cast gives null and reading
        /// Pages throws.
        /// </summary>
        protected override PreparedReport BuildPreparedReport()
        {
            this.template.CreateDocument();
            foreach (ReportController repCtrl in this.AppendedReport)
            {
                this.template.Pages.AddRange((repCtrl.BuildReport().ReportObject as DevExpress.XtraReports.UI.XtraReport).Pages);
            }
            return new ImagePreparedReport(new XPreparedReport(this.template));
        }


        public override void AddSubReport(string key, ReportController subReportController, ReportRelation relation)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Appending only records the controller; its report is not built until this controller's
        /// BuildReport runs.
        /// </summary>
        public override void AppendReport(ReportController repController)
        {
            this.AppendedReport.Add(repController);
        }
        /// <summary>
        /// 不支持保存模板
        /// </summary>
        /// <param name="path"></param>
        public override void SaveTemplate(string path)
        {
            throw new NotSupportedException();
        }
    }
}
