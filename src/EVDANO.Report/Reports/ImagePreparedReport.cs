using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 已经准备好的图片报表对象
    /// </summary>
    public class ImagePreparedReport : PreparedReport
    {
        private XPreparedReport devWrappedReport;

        public override void Print(string printerName)
        {
            throw new NotImplementedException();
        }

        public override int PagesCount
        {
            get { throw new NotImplementedException(); }
        }

        protected override object _repObject
        {
            get { throw new NotImplementedException(); }
        }

        protected override ReportExporter _exporter
        {
            get { throw new NotImplementedException(); }
        }

        protected override void AppendReportPages(PreparedReport report)
        {
            throw new NotImplementedException();
        }

        public override EnumReportSystem ReportSystem
        {
            get { return EnumReportSystem.JPG; }
        }

        public override void Print()
        {
            throw new NotImplementedException();
        }

        public override bool ShowPrintMarginsWarning
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
