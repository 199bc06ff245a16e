/*
 * Tests that the image report controller lays a table of PNG images out on pages, and that the
 * built report exports, prints, appends and refuses to save a template. Images builds the data,
 * and Pixel samples a colour from an exported page. With three images giving two pages, the
 * expected layout is two images on each page.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EVDANO.Reports.Tests
{
    public class ImageReportTests : ReportTestBase
    {
        /// <summary>
        /// Returns a table named "Table1" with a single byte[] column, holding one row per colour,
        /// each a 40x30 PNG filled with that colour; no colours gives an empty table.
        /// </summary>
        private static DataTable Images(params Color[] colors)
        {
            DataTable table = new DataTable("Table1");
            table.Columns.Add("image", typeof(byte[]));
            foreach (Color color in colors)
            {
                using (Bitmap bitmap = new Bitmap(40, 30))
                using (Graphics g = Graphics.FromImage(bitmap))
                using (MemoryStream stream = new MemoryStream())
                {
                    g.Clear(color);
                    bitmap.Save(stream, ImageFormat.Png);
                    table.Rows.Add(stream.ToArray());
                }
            }
            return table;
        }

        private static Color Pixel(byte[] png, int x, int y)
        {
            // Decodes one exported PNG page and reads the colour of a single pixel, so page
            // content can be checked by position.
            using (Bitmap bitmap = new Bitmap(new MemoryStream(png)))
            {
                return bitmap.GetPixel(x, y);
            }
        }

        [Fact]
        public void ImageReport_PutsTheImagesOnPages_ThatPrintAppendAndExport()
        {
            ReportController ctrl = new ImageReportControllerFactory().New();
            ctrl.DataSource = Images(Color.Red, Color.Lime, Color.Blue);
            PreparedReport report = ctrl.BuildReport();
            // Red and lime share the first page at y 280 and y 840, and blue starts the second
            // page, as the pixel checks below expect.
            Assert.Equal(2, report.PagesCount);

            List<byte[]> pages = report.Exporter.ExportToImage(ImageFormat.Png);
            Assert.Equal(Color.Red.ToArgb(), Pixel(pages[0], 400, 280).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), Pixel(pages[0], 400, 840).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Pixel(pages[1], 400, 280).ToArgb());
            // ISO-8859-1 maps every byte to one character, so the binary PDF can be searched with
            // regexes; each of the three images must be embedded as a DCT image and drawn once.
            string pdf = Encoding.GetEncoding("iso-8859-1").GetString(report.Exporter.ExportToPDF());
            Assert.Equal(3, Regex.Matches(pdf, "/Subtype /Image .*/Filter /DCTDecode").Count);
            Assert.Equal(3, Regex.Matches(pdf, @"cm /Im\d Do Q").Count);

            List<int> printed = new List<int>();
            // Subscribed before Print so every printed page index is recorded in order.
            report.PrintProgressEvent += (s, e) => printed.Add(e.PageIndex);
            report.Print();
            Assert.Equal(new[] { 0, 1 }, printed);

            ReportController other = new ImageReportControllerFactory().Load("any.jpg", "other");
            other.DataSource = Images(Color.Black);
            // Appending a built one-page report gives 2 + 1 = 3 pages.
            report.AppendReport(other.BuildReport());
            Assert.Equal(3, report.PagesCount);

            ReportController appending = new ImageReportControllerFactory().New();
            appending.DataSource = Images(Color.Red);
            // Appending to a controller before it is built: red's one page plus black's one page
            // gives 2.
            appending.AppendReport(other);
            Assert.Equal(2, appending.BuildReport().PagesCount);
            Assert.Throws<System.NotSupportedException>(() => ctrl.SaveTemplate("any.repx"));
        }
    }
}
