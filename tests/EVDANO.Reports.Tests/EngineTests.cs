/*
 * Tests for the report engine. The factory builds or loads layouts with its page settings. The
 * manager finds templates locally or through the server and its cache. Prepared reports are built
 * from SQL, from the data event, or from offline XML, with sub-reports filled in. Further tests
 * cover master-detail relations, loop sub-reports, appending reports, print events, and every
 * export format. Templates come from SaveTemplate or LoadTemplate, and Table builds data from
 * alternating id and name values. Output is compared through Lines as one text line per printed
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraReports.UI;
using NPOI.HSSF.UserModel;
using Xunit;

namespace EVDANO.Reports.Tests
{
    public class EngineTests : ReportTestBase
    {
        [Fact]
        public void Factory_New_IsA4UnlessAPaperKindIsGiven()
        {
            // Margins and orientation are applied while the paper stays A4. Only after PaperKind
            // is set to Custom do PageWidth and PageHeight take effect.
            XReportControllerFactory factory = new XReportControllerFactory { MarginLeft = 50, Landscape = true };
            XtraReport report = factory.New().ReportObject;
            Assert.Equal(PaperKind.A4, report.PaperKind);
            Assert.Equal(50, report.Margins.Left);
            Assert.True(report.Landscape);

            factory.PaperKind = PaperKind.Custom;
            factory.PageWidth = 1000;
            factory.PageHeight = 2000;
            report = factory.New().ReportObject;
            Assert.Equal(new[] { 1000, 2000 }, new[] { report.PageWidth, report.PageHeight });
        }

        [Fact]
        public void Factory_Load_FromFileAndBytes_GivesTheSavedLayoutWithTheFactorySettings()
        {
            // The extra argument of SaveTemplate names a sub-report control in the saved layout
            // (rep_1 is found as an XRSubreport). Loading by path with a null second argument and
            // loading from the file's bytes must give the same layout. The factory's margin, paper
            // and orientation override the saved ones.
            string path = this.SaveTemplate("rep", "rep_1");
            XReportControllerFactory factory = new XReportControllerFactory { MarginTop = 30, PaperKind = PaperKind.A3, Landscape = true };
            foreach (XtraReport report in new[] { factory.Load(path, null).ReportObject, factory.Load(File.ReadAllBytes(path)).ReportObject })
            {
                Assert.Equal(30, report.Margins.Top);
                Assert.Equal(PaperKind.A3, report.PaperKind);
                Assert.True(report.Landscape);
                Assert.IsType<XRSubreport>(report.FindControl("rep_1", true));
            }
        }

        [Fact]
        public void GetReportController_LoadsTheLocalTemplate_OrThrowsWhenMissing()
        {
            this.SaveTemplate("rep", "rep_1");
            XReportController ctrl = (XReportController)this.Manager.GetReportController("rep", "默认");
            Assert.NotNull(ctrl.ReportObject.FindControl("rep_1", true));
            // A name with no local template throws FileNotFoundException instead of returning
            // null.
            Assert.Throws<FileNotFoundException>(() => this.Manager.GetReportController("none", "默认"));

            this.SaveReport("ver", "select 1");
            // The version-2 layout is saved as ver#2 and uploaded as version 2 of ver. Its local
            // file is then deleted, so after DownloadReport the controller can only find ver_2
            // through the uploaded copy.
            this.SaveTemplate("ver#2", "ver_2");
            this.Manager.UploadReport("ver", "默认", 2);
            File.Delete(Path.Combine(this.Dir, "ver#2.repx"));
            this.Manager.DownloadReport("ver");
            Assert.NotNull(((XReportController)this.Manager.GetReportController("ver", "默认")).ReportObject.FindControl("ver_2", true));
        }

        [Fact]
        public void GetReportController_ForcedCache_UsesTheDownloadedListThenTheServerCache()
        {
            this.SaveReport("rep", "select 1");
            this.SaveTemplate("rep", "from_server");
            this.Manager.UploadReport("rep", "默认", 0);
            File.Delete(Path.Combine(this.Dir, "rep.repx"));

            // With the third argument true, the template is taken from the server cache even
            // though the local file was deleted. An unknown name still throws.
            XReportController fromServer = (XReportController)this.Manager.GetReportController("rep", "默认", true);
            Assert.NotNull(fromServer.ReportObject.FindControl("from_server", true));
            Assert.Throws<FileNotFoundException>(() => this.Manager.GetReportController("none", "默认", true));

            // DownloadAllReport fills the downloaded list. After the local file is deleted again,
            // that list must still supply the layout holding from_server.
            this.Manager.DownloadAllReport();
            File.Delete(Path.Combine(this.Dir, "rep.repx"));
            XReportController fromList = (XReportController)this.Manager.GetReportController("rep", "默认", true);
            Assert.NotNull(fromList.ReportObject.FindControl("from_server", true));
            Assert.Throws<FileNotFoundException>(() => this.Manager.GetReportController("none", "默认", true));
        }

        [Fact]
        public void BuildPreparedReport_PrintsMainRowsWithEachSubReportsRows()
        {
            // Patient id 1 has two rows. The main query therefore returns 张三 twice, and each main
            // row prints the whole sub-report, bound by the same @id and ordered by amount (10
            // before 20). The text of mainx never appears, so that control is not filled as main's
            // sub-report.
            this.SaveReport("main", "select name from patient where id = @id");
            this.SaveReport("main_1", "select item, amount from patient where id = @id order by amount");
            this.SaveReport("mainx", "select 'not a sub-report'");
            this.SaveTemplate("main", "main_1", "mainx");
            this.SaveTemplate("main_1");
            this.SaveTemplate("mainx");

            PreparedReport report = this.Manager.BuildPreparedReport("main", "默认", new List<ReportSqlParameter> { new ReportSqlParameter("id", 1) });
            Assert.Equal(new[] { "张三", "药费 10", "床位 20", "张三", "药费 10", "床位 20" }, Lines(report));
            Assert.NotNull(report.ReportController);
        }

        [Fact]
        public void BuildPreparedReport_TakesDataFromTheEvent_AndNestsSubSubReports()
        {
            this.SaveReport("main", "select name from patient where id = 2");
            this.SaveReport("main_1", "select 'from sql'");
            this.SaveReport("main_1_a", "select dept from patient where id = 2");
            this.SaveTemplate("main", "main_1");
            this.SaveTemplate("main_1", "main_1_a");
            this.SaveTemplate("main_1_a");
            DataTable fromEvent = Table(7, "来自事件");
            List<object> seen = new List<object>();
            // The event supplies main_1's data, so its SQL 'from sql' is never printed. Returning
            // null for the other names lets main and the nested main_1_a fall back to their SQL
            // (Li, then 外科). HandleReportDataEvent must see the event's table.
            this.Manager.GetRepDataSourceEvent += name => name == "main_1" ? fromEvent : null;
            this.Manager.HandleReportDataEvent += data => seen.Add(data);

            PreparedReport report = this.Manager.BuildPreparedReport("main", "默认", new List<ReportSqlParameter>());
            Assert.Equal(new[] { "Li", "7 来自事件", "外科" }, Lines(report));
            Assert.Contains(fromEvent, seen);
        }

        [Fact]
        public void BuildOffLinePreparedReport_ReadsEachReportsDataXml()
        {
            this.SaveReport("off", "select 1");
            this.SaveReport("off_1", "select 1");
            this.SaveTemplate("off", "off_1");
            this.SaveTemplate("off_1");
            // Offline reports take their data from <name>_data.xml in Dir, read as a DataSet. The
            // select 1 SQL is not what is printed.
            new DataSet { Tables = { Table(1, "离线主") } }.WriteXml(Path.Combine(this.Dir, "off_data.xml"));
            new DataSet { Tables = { Table(2, "离线子") } }.WriteXml(Path.Combine(this.Dir, "off_1_data.xml"));

            Assert.Equal(new[] { "1 离线主", "2 离线子" }, Lines(this.Manager.BuildOffLinePreparedReport("off", "默认")));
        }

        [Fact]
        public void AddSubReport_WithARelation_PrintsOnlyTheMatchingDetailRows()
        {
            ReportController master = this.LoadTemplate("master", Table(1, "甲", 2, "乙", 3, "丙"), "detail");
            DataTable details = Table(1, "甲的明细", 2, "乙的明细", 2, "乙的第二条");
            // The key column is renamed so the relation must pair id with master_id by name. Id 3
            // has no details, so 3 丙 prints alone.
            details.Columns["id"].ColumnName = "master_id";
            master.AddSubReport("detail", this.LoadTemplate("detail", details), new ReportRelation { ParentColumns = new[] { "id" }, ChildColumns = new[] { "master_id" } });

            Assert.Equal(new[] { "1 甲", "1 甲的明细", "2 乙", "2 乙的明细", "2 乙的第二条", "3 丙" }, Lines(master.BuildReport()));
        }

        [Fact]
        public void AddSubReport_Loop_PlacesEachReportInACopyOfTheLoopControl()
        {
            ReportController master = this.LoadTemplate("master", Table(1, "主"), "loop");
            ReportRelation relation = new ReportRelation { ParentColumns = new[] { "id" }, ChildColumns = new[] { "id" } };
            master.AddSubReport("loop", this.LoadTemplate("a", Table(1, "第一")), relation);
            master.AddSubReport("loop", this.LoadTemplate("b", Table(2, "第二")), relation);
            // All three reports share the control loop, each in its own copy. a (id 1) matches the
            // master row. b (id 2) matches nothing and prints nothing. c has no relation and
            // prints all its rows. Building twice must give the same lines, so a build must not
            // add further copies.
            master.AddSubReport("loop", this.LoadTemplate("c", Table(1, "第三")), null);

            Assert.Equal(new[] { "1 主", "1 第一", "1 第三" }, Lines(master.BuildReport()));
            Assert.Equal(new[] { "1 主", "1 第一", "1 第三" }, Lines(master.BuildReport()));
        }

        [Fact]
        public void AppendReport_OfControllersAndPreparedReports_AddsTheOtherPages()
        {
            // Each one-row report fills one page. Appending a controller before the build gives 2
            // pages, and appending a prepared report afterwards gives 3.
            ReportController first = this.LoadTemplate("a", Table(1, "甲"));
            first.AppendReport(this.LoadTemplate("b", Table(2, "乙")));
            PreparedReport report = first.BuildReport();
            Assert.Equal(2, report.PagesCount);

            report.AppendReport(this.LoadTemplate("c", Table(3, "丙")).BuildReport());
            Assert.Equal(3, report.PagesCount);
            Assert.Equal(new[] { "1 甲", "2 乙", "3 丙" }, Lines(report));
        }

        private PreparedReport TwoPageReport()
        {
            // Sixty rows of (i, 行i) make a report that the tests below expect to span exactly two
            // pages.
            return this.LoadTemplate("rep", Table(Enumerable.Range(1, 60).SelectMany(i => new object[] { i, "行" + i }).ToArray())).BuildReport();
        }

        [Fact]
        public void Print_RaisesBeforePrintEachPagesProgressAndAfterPrint()
        {
            PreparedReport report = this.TwoPageReport();
            List<string> events = new List<string>();
            report.BeforePrint += (s, e) => events.Add("before");
            report.PrintProgressEvent += (s, e) => events.Add("page" + e.PageIndex);
            report.AfterPrint += (s, e) => events.Add("after");

            // There is one progress event per page, with zero-based PageIndex, between BeforePrint
            // and AfterPrint.
            report.Print("打印机");
            Assert.Equal(2, report.PagesCount);
            Assert.Equal(new[] { "before", "page0", "page1", "after" }, events);
        }

        [Fact]
        public void Exporter_SaveAs_WritesEachFormatToTheFile()
        {
            ReportExporter exporter = this.TwoPageReport().Exporter;
            string path = Path.Combine(this.Dir, "out");
            exporter.SaveAsPDF(path + ".pdf");
            // /Count 2 is the PDF page-tree count for the two pages.
            Assert.Contains("/Count 2", File.ReadAllText(path + ".pdf"));
            Assert.Contains("<003100200020884C0031>", File.ReadAllText(path + ".pdf"));
            exporter.SaveAsImage(path + ".png", ImageFormat.Png);
            // A multi-page image export writes one file per page, named path_001.Png, path_002.Png
            // and so on. The one-page JPEG below is written at the given path itself.
            Assert.True(File.Exists(path + "_001.Png") && File.Exists(path + "_002.Png"));
            this.LoadTemplate("one", Table(1, "甲")).BuildReport().Exporter.SaveAsImage(path + ".jpg", ImageFormat.Jpeg);
            using (Image image = Image.FromFile(path + ".jpg"))
            {
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
            }
            exporter.SaveAsHtml(path + ".html");
            Assert.Contains("行60", File.ReadAllText(path + ".html"));
            exporter.SaveAsRtf(path + ".rtf");
            exporter.SaveAsWord(path + ".doc");
            Assert.StartsWith("{\\rtf1", File.ReadAllText(path + ".rtf"));
            // The Word export must be exactly the RTF output.
            Assert.Equal(File.ReadAllText(path + ".rtf"), File.ReadAllText(path + ".doc"));
            exporter.SaveAsExcel(path + ".xls");
            exporter.SaveOriginDataAsExcel(path + "_data.xls");
            // In the layout export, row 60's text sits at row index 59, so there is no header row.
            // The original-data export starts with the column names, and name is column 1.
            Assert.Equal("行60", Cell(path + ".xls", 59, 1));
            Assert.Equal("name", Cell(path + "_data.xls", 0, 1));
        }

        /// <summary>
        /// Row and column are zero-based and read from the first sheet as a string cell.
        /// </summary>
        private static string Cell(string path, int row, int column)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return new HSSFWorkbook(stream).GetSheetAt(0).GetRow(row).GetCell(column).StringCellValue;
            }
        }

        [Fact]
        public void Exporter_ExportTo_ReturnsEachFormatInEveryImageMode()
        {
            ReportExporter exporter = this.TwoPageReport().Exporter;
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(exporter.ExportToPDF()));
            Assert.Contains("行1", Encoding.UTF8.GetString(exporter.ExportToHtml()));
            Assert.Equal(2, exporter.ExportToImage(ImageFormat.Png).Count);
            // With the second argument 1 or 2 there is still one image per page. With 0 the export
            // gives a single image with the pages stacked. For a page h pixels high at the same 48
            // dpi, the whole image must be 2h ± 2 pixels high, allowing for rounding.
            Assert.Equal(2, exporter.ExportToImage(ImageFormat.Png, 1, 96).Count);
            Assert.Equal(2, exporter.ExportToImage(ImageFormat.Png, 2, 96).Count);
            byte[] single = exporter.ExportToImage(ImageFormat.Png, 0, 48).Single();
            using (Image whole = Image.FromStream(new MemoryStream(single)))
            using (Image page = Image.FromStream(new MemoryStream(exporter.ExportToImage(ImageFormat.Png, 1, 48)[0])))
            {
                Assert.InRange(whole.Height, page.Height * 2 - 2, page.Height * 2 + 2);
            }
        }
    }
}
