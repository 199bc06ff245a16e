/*
 * Base for a generated report that is ready to print or export. Each public member forwards to a
 * protected abstract member that a subclass supplies. These cover printing, the underlying report
 * object, the page count, the exporter and appending pages. The print events are raised through
 * the protected On* helpers, and each helper does nothing when there are no subscribers.
 */
using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 准备好的报表，一般包含一个数据集，此数据集是DataTable
    /// </summary>
    public abstract class PreparedReport
    {

        /// <summary>
        /// 支持当前已经连接好的打印机打印报表
        /// </summary>
        /// <param name="printerName"></param>
        public abstract void Print(string printerName);
        public abstract void Print();
        /// <summary>
        /// Subclasses return their own wrapped report object here, and ReportObject exposes it
        /// unchanged.
        /// </summary>
        protected abstract object _repObject
        {
            get;
        }
        public object ReportObject
        {
            get { return this._repObject; }
        }
        protected abstract ReportExporter _exporter { get; }
        /// <summary>
        /// 生成好的报表中报表的页数
        /// </summary>
        public abstract int PagesCount
        {
            get;
        }

        public ReportExporter Exporter { get { return this._exporter; } }
        /// <summary>
        /// AppendReport only delegates here. How another report's pages are merged is decided
        /// entirely by the subclass.
        /// </summary>
        protected abstract void AppendReportPages(PreparedReport report);

        public void AppendReport(PreparedReport report) {
            this.AppendReportPages(report);
        }

        public abstract EnumReportSystem ReportSystem { get; }
        public event EventHandler BeforePrint;

        public event RepPrintProgressEventHandler PrintProgressEvent;

        public delegate void RepPrintProgressEventHandler(object sender, RepPrintProgressEventArgs arg);

        public event EventHandler AfterPrint;

        public abstract bool ShowPrintMarginsWarning { get; set; }
        protected void OnBeforePrint()
        {
            if (this.BeforePrint != null)
                this.BeforePrint(this, EventArgs.Empty);
        }
        /// <summary>
        /// The caller's sender is passed through as given, so a handler may receive the wrapped
        /// inner report rather than this instance as sender.
        /// </summary>
        protected void OnPrintProgress(object sender, RepPrintProgressEventArgs arg)
        {
            if (this.PrintProgressEvent != null)
                this.PrintProgressEvent(sender, arg);
        }
        protected void OnAfterPrint()
        {
            if (this.AfterPrint != null)
                this.AfterPrint(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only this assembly can set the property. It stays null until something inside the
        /// assembly assigns it.
        /// </summary>
        public ReportController ReportController
        {
            get;
            internal set;
        }
    }
}
