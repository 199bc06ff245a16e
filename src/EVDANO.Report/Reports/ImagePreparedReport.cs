/*
 * Wraps an XPreparedReport built from an image template and forwards printing, page count, the
 * report object, the exporter and margin-warning settings to it. The constructor subscribes to the
 * wrapped report's three print events and re-raises each through the base class, so handlers
 * attached to this object hear the inner report's printing. The report system is always reported
 * as JPG.
 */
using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 已经准备好的图片报表对象
    /// </summary>
    public class ImagePreparedReport : PreparedReport
    {
        private XPreparedReport devWrappedReport;

        internal ImagePreparedReport(XPreparedReport report)
        {
            this.devWrappedReport = report;
            // BeforePrint and AfterPrint are re-raised with this object as sender, while progress
            // keeps the inner report's sender and arguments unchanged.
            report.BeforePrint += (sender, e) => this.OnBeforePrint();
            report.PrintProgressEvent += this.OnPrintProgress;
            report.AfterPrint += (sender, e) => this.OnAfterPrint();
        }

        public override void Print(string printerName)
        {
            this.devWrappedReport.Print(printerName);
        }

        public override int PagesCount
        {
            get { return this.devWrappedReport.PagesCount; }
        }

        protected override object _repObject
        {
            get { return this.devWrappedReport.ReportObject; }
        }

        protected override ReportExporter _exporter
        {
            get { return this.devWrappedReport.Exporter; }
        }

        protected override void AppendReportPages(PreparedReport report)
        {
            // When the other report is also an image report, its inner XPreparedReport is passed
            // instead of the wrapper. Any other PreparedReport is handed over as it is.
            ImagePreparedReport image = report as ImagePreparedReport;
            this.devWrappedReport.AppendReport(image != null ? image.devWrappedReport : report);
        }

        public override EnumReportSystem ReportSystem
        {
            get { return EnumReportSystem.JPG; }
        }

        public override void Print()
        {
            this.devWrappedReport.Print();
        }

        public override bool ShowPrintMarginsWarning
        {
            get
            {
                return this.devWrappedReport.ShowPrintMarginsWarning;
            }
            set
            {
                this.devWrappedReport.ShowPrintMarginsWarning = value;
            }
        }
    }
}
