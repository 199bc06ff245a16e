/*
 * Wraps a generated XtraReport as a PreparedReport, so the shared report layer can print it, count
 * its pages, merge it and export it without knowing the DevExpress type. The constructor hooks the
 * report's print events and forwards them to the base class notifications, so listeners on the
 * PreparedReport see the start, each page's progress and the completion. Merging appends the pages
 * of another prepared report to this one's page list.
 */
using DevExpress.XtraReports.UI;
using System;
using System.Runtime.CompilerServices;

namespace EVDANO.Reports
{
    /// <summary>
    /// XReport的PreparedReport对象实现
    /// </summary>
    public class XPreparedReport : PreparedReport
    {
        #region Field

        /// <summary>
        /// The generated report that every member works on; it is set once in the constructor.
        /// </summary>
        private XtraReport _innerReportObject;

        #endregion

        /// <summary>
        /// Construction is limited to this assembly, where XReportController passes in a report
        /// whose document has already been created.
        /// </summary>
        internal XPreparedReport(XtraReport repObject)
        {
            _innerReportObject = repObject;
            repObject.BeforePrint += new System.Drawing.Printing.PrintEventHandler(repObject_BeforePrint);
            repObject.AfterPrint += new EventHandler(repObject_AfterPrint);
            repObject.PrintProgress += new DevExpress.XtraPrinting.PrintProgressEventHandler(repObject_PrintProgress);
        }     

        void repObject_PrintProgress(object sender, DevExpress.XtraPrinting.PrintProgressEventArgs e)
        {
            // Only the page index is passed on to listeners.
            this.OnPrintProgress(sender, new RepPrintProgressEventArgs(e.PageIndex));
        }

        void repObject_AfterPrint(object sender, EventArgs e)
        {
            this.OnAfterPrint();
        }

        void repObject_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            this.OnBeforePrint();
        }
 

        /// <summary>
        /// 直接打印报表
        /// </summary>
        /// <param name="printerName">打印机名称</param>
        public override void Print(string printerName)
        {
            this._innerReportObject.Print(printerName);
        }

        /// <summary>
        /// 获取报表总页数
        /// </summary>
        public override int PagesCount
        {
            get
            {
                return this._innerReportObject.Pages.Count;
            }
        }

        /// <summary>
        /// 获取Xtra报表对象封装实例
        /// </summary>
        public XtraReport ReportObject
        {
            get { return _innerReportObject; }
        }

        /// <summary>
        /// 获取报表对内对象
        /// </summary>
        protected override object _repObject
        {
            get { return this.ReportObject; }
        }

        /// <summary>
        /// 获取报表解决方案
        /// </summary>
        public override EnumReportSystem ReportSystem
        {
            get
            {
                return EnumReportSystem.XtraReport;
            }
        }

        /// <summary>
        /// 添加样式报表页
        /// </summary>
        /// <param name="report"></param>
        protected override void AppendReportPages(PreparedReport report)
        {
            // The as cast yields null for a PreparedReport of any other kind, so only
            // XPreparedReport instances can be merged.
            this.AppendReport(report as XPreparedReport);
        }

        /// <summary>
        /// 将该pageReport的所有页添加到该报表中
        /// </summary>
        /// <param name="report"></param>
        public void AppendReport(XPreparedReport report)
        {
            // The other report's pages go after this one's, so PagesCount grows by the other
            // report's page count.
            this._innerReportObject.Pages.AddRange(report._innerReportObject.Pages);
        }

        /// <summary>
        /// 获取报表导出
        /// </summary>
        protected override ReportExporter _exporter
        {
            get
            {
                return this.Exporter;
            }
        }

        /// <summary>
        /// 获取XtraReport报表导出
        /// </summary>
        public XReportExporter Exporter
        {
            get
            {
                // Each read creates a new exporter bound to the same report.
                return new XReportExporter(this._innerReportObject);
            }
        }

        public override void Print()
        {
            this._innerReportObject.Print("");
        }

        /// <summary>
        /// 获取或设置是否显示打印边界线警告
        /// </summary>
        public override bool ShowPrintMarginsWarning
        {
            get
            {
                // Reads as false while no report object is held, and setting it then does nothing.
                return this.ReportObject != null ? this.ReportObject.ShowPrintMarginsWarning : false;
            }
            set
            {
                if (this.ReportObject != null)
                {
                    this.ReportObject.ShowPrintMarginsWarning = value;
                }
            }
        }
    }
}
