/*
 * Drives a DevExpress XtraReport template: it holds the loaded report, registers subreport and
 * appended controllers, and turns them all into an XPreparedReport. BuildReport first binds every
 * registered subreport to a subreport control in the template, then generates the document, then
 * adds the pages of each appended report. Subreports with a relation are filtered at print time
 * against the main report's current row, and they are hidden when no child rows match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraReports.UI;
using EVDANO.DAC;
using EVDANO.Common;
using EVDANO.Reports.Implement;
using System.Drawing.Printing;

namespace EVDANO.Reports
{
    /// <summary>
    /// 专用于DevExpress的ReportController
    /// </summary>
    public class XReportController : ReportController
    {
        /// <summary>
        /// The loaded template; it stays null until ReportObject or RepObj is set, and BuildReport
        /// refuses to run without it.
        /// </summary>
        private XtraReport internalReportObject;

        internal XReportController()
            : base()
        {

        }

        public XtraReport ReportObject
        {
            get
            {
                return internalReportObject;
            }
            internal set
            {
                internalReportObject = value;
            }
        }

        /// <summary>
        /// 获取报表对象对象，该对象必须为XtraReport类型对象
        /// </summary>
        protected override object RepObj
        {
            get
            {
                return ReportObject;
            }
            set
            {
                // A value that is not an XtraReport sets the template to null.
                ReportObject = value as XtraReport;
            }
        }

        /// <summary>
        /// 获取或设置报表数据源
        /// </summary>
        public override object DataSource
        {
            // Passes straight through to the template, so a template must be set first.
            get
            {
                return internalReportObject.DataSource;
            }
            set
            {
                internalReportObject.DataSource = value;
            }
        }

        /// <summary>
        /// 生成报表
        /// </summary>
        /// <returns></returns>
        protected override PreparedReport BuildPreparedReport()
        {
            return this.BuildReport();
        }

        public XPreparedReport BuildReport()
        {
            if (this.internalReportObject == null)
                throw new Exception("未加载报表模板");

            // Subreport sources and print handlers must be in place before CreateDocument
            // generates the pages.
            this.CreateSubReport();
            this.internalReportObject.CreateDocument();

            // Appended reports are built by their own controllers, and their pages follow the main
            // report's.
            if (AppendedReport.Count > 0)
            {
                foreach (ReportController repCtrl in AppendedReport)
                {
                    PreparedReport rep = repCtrl.BuildReport();
                    internalReportObject.Pages.AddRange((rep.ReportObject as XtraReport).Pages);
                }
            }

            internalReportObject.ShowPrintStatusDialog = false;

            return new XPreparedReport(internalReportObject);
        }

        /// <summary>
        /// Keys starting with loop all use the template control named loop as a layout model, and
        /// each key gets its own subreport control stacked below it. Example: a model at top 10
        /// with height 50 places the loop keys at 10, 60 and 110, in the order they are met.
        /// </summary>
        private void CreateSubReport()
        {
            int pageIndex = 0;
            foreach (String key in this.SubReport.Keys)
            {
                string repKey = key;
                if (key.StartsWith("loop"))
                {
                    repKey = "loop";
                }
                XRSubreport subRep = this.internalReportObject.FindControl(repKey, true) as XRSubreport;

                // A key with no matching control in the template is skipped, and its subreport is
                // not built.
                if (subRep != null)
                {
                    PreparedReport repObj = this.SubReport[key].BuildReport();
                    if (repKey == "loop")
                    {
                        XRSubreport nSubRep = this.internalReportObject.FindControl(key, true) as XRSubreport;
                        if (nSubRep == null)
                        {
                            nSubRep = new XRSubreport();
                            subRep.Parent.Controls.Add(nSubRep);
                        }
                        nSubRep.WidthF = subRep.WidthF;
                        nSubRep.HeightF = subRep.HeightF;
                        nSubRep.LeftF = subRep.LeftF;
                        nSubRep.TopF = subRep.TopF + subRep.HeightF * pageIndex;
                        nSubRep.Name = key;
                        nSubRep.ReportSource = repObj.ReportObject as XtraReport;
                        // Removing the handler before adding it keeps a single handler when
                        // BuildReport runs more than once.
                        nSubRep.BeforePrint -= new System.Drawing.Printing.PrintEventHandler(subRep_BeforePrint);
                        nSubRep.BeforePrint += new System.Drawing.Printing.PrintEventHandler(subRep_BeforePrint);
                        pageIndex++;
                    }
                    else
                    {
                        subRep.ReportSource = repObj.ReportObject as XtraReport;
                        subRep.BeforePrint -= new System.Drawing.Printing.PrintEventHandler(subRep_BeforePrint);
                        subRep.BeforePrint += new System.Drawing.Printing.PrintEventHandler(subRep_BeforePrint);
                    }
                }
            }
        }

        /// <summary>
        /// Each subreport control carries its key as its name, so the relation registered under
        /// that key is found here. Example: parent columns Id and Type with child columns OrderId
        /// and Kind give [OrderId]=[Parameters.parameter0] AND [Kind]=[Parameters.parameter1],
        /// filled from the main report's current row.
        /// </summary>
        private void subRep_BeforePrint(object sender, PrintEventArgs e)
        {
            XRSubreport subRep = sender as XRSubreport;
            if (subRep != null)
            {
                if (this.InnerReportRelation.ContainsKey(subRep.Name))
                {
                    XtraReport subReport = subRep.ReportSource;
                    if (subReport != null)
                    {
                        if (this.InnerReportRelation[subRep.Name] != null)
                        {
                            StringBuilder filter = new StringBuilder();
                            for (int i = 0; i < this.InnerReportRelation[subRep.Name].ParentColumns.Length; i++)
                            {
                                string pColumnName = this.InnerReportRelation[subRep.Name].ParentColumns[i];
                                // ChildColumns is read at the same index, so it must be at least
                                // as long as ParentColumns.
                                string cColumnName = this.InnerReportRelation[subRep.Name].ChildColumns[i];

                                string parameterName = "parameter" + i.ToString();

                                // Hidden parameters are created on first use and reused for later
                                // rows.
                                if (subReport.Parameters[parameterName] == null)
                                {
                                    DevExpress.XtraReports.Parameters.Parameter par = new DevExpress.XtraReports.Parameters.Parameter();
                                    par.Visible = false;
                                    par.Name = parameterName;
                                    subReport.Parameters.Add(par);
                                }

                                subReport.Parameters[parameterName].Value = this.internalReportObject.GetCurrentColumnValue(pColumnName);

                                if (i == 0)
                                {
                                    filter.Append(string.Format("[{0}]=[Parameters.{1}]", cColumnName, parameterName));
                                }
                                else
                                {
                                    filter.Append(string.Format(" AND [{0}]=[Parameters.{1}]", cColumnName, parameterName));
                                }
                            }

                            subReport.FilterString = filter.ToString();
                            subReport.ApplyFiltering();

                            e.Cancel = subReport.RowCount == 0;//如果数据量为零，则不显示
                        }
                    }
                }
            }
        }

        public override void AddSubReport(String key, ReportController subReportController, ReportRelation relation)
        {
            // Each loop registration gets a unique key from the current count, such as loop2 when
            // two subreports are already registered.
            if (key == "loop")
            {
                key = "loop" + this.SubReport.Keys.Count.ToString();
            }

            // Without a relation the subreport prints unfiltered, because the print handler finds
            // no entry for it.
            if (relation != null)
            {
                InnerReportRelation.Add(key, relation);
            }

            this.SubReport.Add(key, subReportController);
        }

        public override void AppendReport(ReportController repController)
        {
            this.AppendedReport.Add(repController);
        }

        /// <summary>
        /// 保存报表至指定的路径
        /// </summary>
        /// <param name="path"></param>
        public override void SaveTemplate(string path)
        {
            // Writes the template layout as XML to the given path.
            internalReportObject.SaveLayoutToXml(path); 
        }
    }
}
