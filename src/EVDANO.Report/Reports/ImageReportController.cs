using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 使用图片作为报表系统
    /// </summary>
    public class ImageReportController : ReportController
    {
        protected override object RepObj
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        protected override PreparedReport BuildPreparedReport()
        {
            throw new NotImplementedException();
        }


        public override void AddSubReport(string key, ReportController subReportController, ReportRelation relation)
        {
            throw new NotImplementedException();
        }

        public override void AppendReport(ReportController repController)
        {
            throw new NotImplementedException();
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
