/*
 * Holds page settings and creates report controllers. Load and New simply forward to the
 * subclass's _load and _new.
 */
using System;
using System.Drawing.Printing;

namespace EVDANO.Reports
{
    /// <summary>
    /// 报表控制器创建工厂,用户构造两种报表控制器的工厂
    /// </summary>
    public abstract class ReportControllerFactory
    {
        /// <summary>
        /// Landscape and PaperKind are nullable, so "not set" stays distinct from a chosen value.
        /// The margin and size integers default to 0.
        /// </summary>
        public bool? Landscape { get; set; }
        public PaperKind? PaperKind { get; set; }
        public int MarginTop { get; set; }
        public int MarginLeft { get; set; }
        public int PageWidth { get; set; }
        public int PageHeight { get; set; }
        public int MarginRight { get; set; }
        public int MarginBottom { get; set; }

        protected abstract ReportController _load(String filePath, String reportName);
        protected abstract ReportController _new();
        public ReportController Load(String filePath, String reportName)
        {
            return _load(filePath, reportName);
        }

        public ReportController New()
        { 
            return _new(); 
        }
    }
}
