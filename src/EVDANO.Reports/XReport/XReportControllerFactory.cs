/*
 * Builds DevExpress XtraReport objects and exports them. XReportControllerFactory makes a report
 * from an XML layout file, from XML layout bytes, or blank. It then applies the factory's
 * MarginLeft, MarginTop, MarginRight, MarginBottom, Landscape, PaperKind, PageWidth and PageHeight
 * settings on top of the layout and wraps the report in an XReportController. The base factory
 * reaches these methods through the _load and _new overrides. XReportExporter holds one XtraReport
 * and writes its pages as images, PDF, HTML, Excel or RTF, either to a file path or to in-memory
 * byte arrays.
 */
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using DevExpress.XtraPrinting;

namespace EVDANO.Reports
{
    /// <summary>
    /// Report控制器
    /// </summary>
    public class XReportControllerFactory : ReportControllerFactory
    {
        /// <summary>
        /// 加载模板文件
        /// </summary>
        public new XReportController Load(string filePath, string reportName)
        {
            // DefaultMinMargins and DefaultMargins are static on XtraPageSettingsBase, so zeroing
            // them here changes the defaults for every report created afterwards in the process,
            // not just this one; only this overload sets them.
            XtraPageSettingsBase.DefaultMinMargins.Bottom = 0;
            XtraPageSettingsBase.DefaultMinMargins.Left = 0;
            XtraPageSettingsBase.DefaultMinMargins.Right = 0;
            XtraPageSettingsBase.DefaultMinMargins.Top = 0;

            XtraPageSettingsBase.DefaultMargins.Bottom = 0;
            XtraPageSettingsBase.DefaultMargins.Left = 0;
            XtraPageSettingsBase.DefaultMargins.Right = 0;
            XtraPageSettingsBase.DefaultMargins.Top = 0;

            XReportController controller = new XReportController();
            XtraReport report = new XtraReport();
            // This report's own printing-system minimum margins and page margins are also zeroed
            // before the layout loads, so the lower bound for its margins is zero.
            report.PrintingSystem.PageSettings.MinMargins.Bottom = 0;
            report.PrintingSystem.PageSettings.MinMargins.Left = 0;
            report.PrintingSystem.PageSettings.MinMargins.Right = 0;
            report.PrintingSystem.PageSettings.MinMargins.Top = 0;
            report.PrintingSystem.PageSettings.TopMargin = 0;
            report.PrintingSystem.PageSettings.BottomMargin = 0;
            report.PrintingSystem.PageSettings.LeftMargin = 0;
            report.PrintingSystem.PageSettings.RightMargin = 0;
            // Loading replaces the report's layout, including its margins, paper and orientation,
            // so the factory overrides below must come after this call or the layout would
            // overwrite them.
            report.LoadLayoutFromXml(filePath);
            //隐藏打印边距警告
            report.ShowPrintMarginsWarning = false;
            // Each margin is overridden only when the factory value is positive; zero or a
            // negative value keeps the layout's margin. Values are in the report's measurement
            // unit, e.g. MarginLeft 100 on a TenthsOfAMillimeter report is 10 mm.
            if (MarginLeft > 0)
            {
                report.Margins.Left = MarginLeft;
            }
            if (MarginTop > 0)
            {
                report.Margins.Top = MarginTop;
            }
            if (MarginRight > 0)
            {
                report.Margins.Right = MarginRight;
            }

            if (MarginBottom > 0)
            {
                report.Margins.Bottom = MarginBottom;
            }

            // Landscape is nullable: null keeps the orientation stored in the layout.
            if (Landscape != null)
            {
                report.Landscape = Landscape.Value;
            }

            // A null PaperKind keeps the layout's paper, and a set value replaces it. Only
            // PaperKind.Custom also applies PageWidth and PageHeight, so those two are ignored for
            // standard sizes such as A4.
            if (PaperKind != null)
            {
                report.PaperKind = PaperKind.Value;
                if (PaperKind.Value == System.Drawing.Printing.PaperKind.Custom)
                {
                    report.PageWidth = PageWidth;
                    report.PageHeight = PageHeight;
                }
            }

            // The caller reaches the configured report through the controller's ReportObject.
            controller.ReportObject = report;

            return controller;
        }

        /// <summary>
        /// 从文件内容加载打印模板文件
        /// </summary>
        public new XReportController Load(byte[] content)
        {
            // Unlike the file overload, this one leaves the static default margins and the
            // report's printing-system margins as they are; only the overrides below change the
            // loaded layout.
            XReportController controller = new XReportController();
            XtraReport report = new XtraReport();
            // The bytes must hold an XML layout. They are wrapped in a MemoryStream, and the same
            // overrides as the file overload follow.
            report.LoadLayoutFromXml(new MemoryStream(content), false);
            if (MarginLeft > 0)
            {
                report.Margins.Left = MarginLeft;
            }
            if (MarginTop > 0)
            {
                report.Margins.Top = MarginTop;
            }
            if (MarginRight > 0)
            {
                report.Margins.Right = MarginRight;
            }

            if (MarginBottom > 0)
            {
                report.Margins.Bottom = MarginBottom;
            }

            if (Landscape != null)
            {
                report.Landscape = Landscape.Value;
            }

            if (PaperKind != null)
            {
                report.PaperKind = PaperKind.Value;
                if (PaperKind.Value == System.Drawing.Printing.PaperKind.Custom)
                {
                    report.PageWidth = PageWidth;
                    report.PageHeight = PageHeight;
                }
            }

            controller.ReportObject = report;

            return controller;
        }

        /// <summary>
        /// Base-class hook that sends the generic load request to the typed overload, so users of
        /// the base factory get an XReportController.
        /// </summary>
        protected override ReportController _load(string filePath, string reportName)
        {
            return Load(filePath, reportName);
        }

        /// <summary>
        /// 生成空白纸的控制器
        /// </summary>
        public XReportController New()
        {
            // A blank report gets TenthsOfAMillimeter units and a 9.75 pt 宋体 default font, so the
            // factory's margins and PageWidth/PageHeight are read in tenths of a millimetre here.
            XReportController controller = new XReportController();
            XtraReport report = new XtraReport();
            report.ReportUnit = ReportUnit.TenthsOfAMillimeter;
            report.Font = new System.Drawing.Font("宋体", 9.75F);

            if (MarginLeft > 0)
            {
                report.Margins.Left = MarginLeft;
            }

            if (MarginTop > 0)
            {
                report.Margins.Top = MarginTop;
            }

            if (MarginRight > 0)
            {
                report.Margins.Right = MarginRight;
            }

            if (MarginBottom > 0)
            {
                report.Margins.Bottom = MarginBottom;
            }

            if (Landscape != null)
            {
                report.Landscape = Landscape.Value;
            }

            if (PaperKind != null)
            {
                report.PaperKind = PaperKind.Value;
                if (PaperKind.Value == System.Drawing.Printing.PaperKind.Custom)
                {
                    report.PageWidth = PageWidth;
                    report.PageHeight = PageHeight;
                }
            }
            else
            {
                // With no paper configured, a blank report falls back to A4, whereas Load keeps
                // whatever paper the layout holds.
                report.PaperKind = System.Drawing.Printing.PaperKind.A4;
            }

            controller.ReportObject = report;

            return controller;
        }

        /// <summary>
        /// Base-class hook for blank reports, returning the typed New result.
        /// </summary>
        protected override ReportController _new()
        {
            return New();
        }
    }


    /// <summary>
    /// Report导出类
    /// </summary>
    public class XReportExporter : ReportExporter
    {
        /// <summary>
        /// The report that every export method reads; it is set once by a constructor.
        /// </summary>
        XtraReport report;

        public XReportExporter(XPreparedReport report)
        {
            // Takes the XtraReport out of the prepared-report wrapper, so both constructors leave
            // the exporter working on the same type.
            this.report = report.ReportObject;
        }

        public XReportExporter(XtraReport report)
        {
            this.report = report;
        }

        /// <summary>
        /// 导出图片
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="format">图片格式</param>
        public override void SaveAsImage(string filePath, System.Drawing.Imaging.ImageFormat format)
        {
            // A null or empty path fails with a plain Exception before any page is rendered.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("保存路径不能为空");
            }
            // The extension is cut from filePath when building per-page names below.
            string ext = Path.GetExtension(filePath);

            ImageExportOptions options = new ImageExportOptions();
            options.ExportMode = ImageExportMode.SingleFilePageByPage;
            options.Format = format;
            // The resolution is fixed at 96 dpi here, unlike the ExportToImage overload that takes
            // a resolution.
            options.Resolution = 96;

            for (int i = 0; i < this.report.Pages.Count; i++)
            {
                // Each pass exports one page by setting PageRange to its 1-based page number.
                options.PageRange = (i + 1).ToString();
                string pageRange = options.PageRange;
                // Page numbers are zero-padded to three digits for the file suffix: page 7 gives
                // 007 and page 12 gives 012, while numbers above 999 keep all their digits.
                pageRange = pageRange.PadLeft(3, '0');
                // A one-page report writes exactly to filePath. With more pages, each file is
                // named base_NNN.ext, where ext is jpg for Jpeg and format.ToString() otherwise;
                // e.g. C:\out\r.png with 3 pages and Jpeg gives C:\out\r_001.jpg through
                // C:\out\r_003.jpg.
                string file = this.report.Pages.Count == 1 ? filePath :
                    string.Format("{0}_{1}.{2}",
                     filePath.Substring(0, filePath.Length - ext.Length),
                     pageRange,
                     format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg)
                     ? "jpg" : format.ToString());
                // With zero pages the loop never runs and no file is written.
                this.report.ExportToImage(file, options);
            }
        }

        /// <summary>
        /// 以PDF格式保存到指定路径
        /// </summary>
        public override void SaveAsPDF(string filePath)
        {
            // Same empty-path check as SaveAsImage; the whole report goes into one PDF file.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("保存路径不能为空");
            }
            this.report.ExportToPdf(filePath);
        }

        /// <summary>
        /// 导出图片
        /// </summary>
        public override List<byte[]> ExportToImage(System.Drawing.Imaging.ImageFormat format)
        {
            // Returns one byte array per page, in page order, encoded in format at the library's
            // default resolution, or an empty list when the report has no pages.
            List<byte[]> buffer = new List<byte[]>();
            ImageExportOptions options = new ImageExportOptions();
            options.ExportMode = ImageExportMode.SingleFilePageByPage;
            options.Format = format;
            for (int i = 0; i < this.report.Pages.Count; i++)
            {
                options.PageRange = (i + 1).ToString();
                // A fresh stream for each page keeps the pages' bytes apart, and ToArray copies
                // them out before the stream is disposed.
                using (MemoryStream stream = new MemoryStream())
                {
                    this.report.ExportToImage(stream, options);
                    buffer.Add(stream.ToArray());
                }
            }
            return buffer;
        }
        /// <summary>
        /// 导出pdf
        /// </summary>
        public override byte[] ExportToPDF()
        {
            // The whole report is built as one PDF in memory and returned as a byte array.
            using (var stream = new MemoryStream())
            {
                report.ExportToPdf(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 导出html
        /// </summary>
        public override byte[] ExportToHtml()
        {
            using (var stream = new MemoryStream())
            {
                var options = new HtmlExportOptions();
                // Output is UTF-8 with images not embedded, unlike SaveAsHtml, which embeds them;
                // RemoveSecondarySymbols is turned off.
                options.CharacterSet = "UTF-8";
                options.RemoveSecondarySymbols = false;
                options.EmbedImagesInHTML = false;
                report.ExportToHtml(stream,options);
                var buffer = stream.ToArray();
                return buffer;
            }
        }

        /// <summary>
        /// 导出html文件
        /// </summary>
        public override void SaveAsHtml(string filePath)
        {
            var htmlExportOptions = new HtmlExportOptions();
            // Images are embedded in the saved HTML rather than written beside it.
            htmlExportOptions.EmbedImagesInHTML = true;
            report.ExportToHtml(filePath, htmlExportOptions);
        }

        /// <summary>
        /// 导出excel文件
        /// </summary>
        public override void SaveAsExcel(string filePath)
        {
            // A null report or one with no pages writes no file and returns without an error.
            if (report != null && report.Pages.Count > 0)
            {
                var xlsOption = new XlsExportOptions();
                xlsOption.ShowGridLines = true;
                report.ExportToXls(filePath, xlsOption);
            }
        }
        /// <summary>
        /// 导出数据源为Excel
        /// </summary>
        public override void SaveOriginDataAsExcel(string filePath)
        {
            // Exports the raw bound data rather than the rendered pages, and only when DataSource
            // is a DataTable; any other source, or none, writes nothing.
            var table = report.DataSource as System.Data.DataTable;
            if (table != null)
            {
                EVDANO.Common.Misc.DataTableToExcel.Export(table, filePath);
            }
        }

        /// <summary>
        /// 导出为图片
        /// </summary>
        public override List<byte[]> ExportToImage(System.Drawing.Imaging.ImageFormat format, int mode, int resolution)
        {
            List<byte[]> buffer = new List<byte[]>();
            ImageExportOptions options = new ImageExportOptions();
            options.Format = format;
            // mode selects the export layout: 0 renders all pages into one image, 1 gives one
            // image per page, and any other value, negative ones included, selects DifferentFiles.
            if (mode == 0)
            {
                options.ExportMode = ImageExportMode.SingleFile;
            }
            else if (mode == 1)
            {
                options.ExportMode = ImageExportMode.SingleFilePageByPage;
            }
            else
            {
                //切分
                options.ExportMode = ImageExportMode.DifferentFiles;
            }

            // A resolution of zero or less keeps the library's default.
            if (resolution > 0)
            {
                options.Resolution = resolution;
            }

            // Both per-page modes export one page at a time and give one byte array per page,
            // while SingleFile returns a list with exactly one entry; e.g. a 3-page report gives 3
            // entries for mode 1 or 2 but 1 entry for mode 0.
            if (options.ExportMode == ImageExportMode.DifferentFiles ||
                options.ExportMode == ImageExportMode.SingleFilePageByPage)
            {
                for (int i = 0; i < this.report.Pages.Count; i++)
                {
                    options.PageRange = (i + 1).ToString();
                    using (MemoryStream stream = new MemoryStream())
                    {
                        this.report.ExportToImage(stream, options);
                        buffer.Add(stream.ToArray());
                    }
                }
            }
            else
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    this.report.ExportToImage(stream, options);
                    buffer.Add(stream.ToArray());
                }
            }
            return buffer;
        }

        /// <summary>
        /// Word output is written as RTF, the same as SaveAsRtf, and only for a report that has
        /// pages.
        /// </summary>
        public override void SaveAsWord(string filePath)
        {
            if (report != null && report.Pages.Count > 0)
            {
                report.ExportToRtf(filePath);
            }
        }

        public override void SaveAsRtf(string filePath)
        {
            if (report != null && report.Pages.Count > 0)
            {
                report.ExportToRtf(filePath);
            }
        }
    }
}
