/*
 * Pairs parent and child columns by array position so that a subreport's rows can match the
 * parent's current row.
 */
namespace EVDANO.Reports
{
    using System;

    /// <summary>
    /// 报表关系 
    /// </summary>
    public class ReportRelation
    {
        public String[] ParentColumns { get; set; }

        public String[] ChildColumns { get; set; }

        public String ParentSourceName { get; set; }

        public String ChildSourceName { get; set; }
    }
}
