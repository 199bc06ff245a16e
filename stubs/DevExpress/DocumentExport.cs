// 代用品（stand-in）：DevExpress XtraReports 8.2 的导出部分，由文档各页写出 PDF、图片、HTML、XLS、RTF。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace DevExpress.XtraPrinting
{
    internal static class DocumentExport
    {
        /// <summary>
        /// PDF：每页一个 PDF 页，各行为文本（不嵌入的 STSong-Light，UniGB-UCS2-H 编码，中文照常显示），图片按其位置与大小画出
        /// </summary>
        public static void WritePdf(List<Page> pages, Stream stream)
        {
            List<string> objects = new List<string>();
            List<string> images = new List<string>();
            Encoding latin = Encoding.GetEncoding("iso-8859-1");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (6 + i * 2) + " 0 R")) + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>");
            objects.Add("<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >> /FontDescriptor 5 0 R /DW 1000 /W [1 [250] 2 95 500] >>");
            objects.Add("<< /Type /FontDescriptor /FontName /STSong-Light /Flags 4 /FontBBox [0 -200 1000 900] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 700 /StemV 80 >>");
            foreach (Page page in pages)
            {
                float k = 72f / 100f;
                StringBuilder content = new StringBuilder();
                StringBuilder xobjects = new StringBuilder();
                foreach (PageLine line in page.Lines.Where(l => l.Cells != null || l.Image != null))
                {
                    if (line.Image != null)
                    {
                        using (MemoryStream input = new MemoryStream(line.Image))
                        using (Image image = Image.FromStream(input))
                        using (MemoryStream jpeg = new MemoryStream())
                        {
                            image.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                            images.Add(string.Format("<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n{3}\nendstream", image.Width, image.Height, jpeg.Length, latin.GetString(jpeg.ToArray())));
                        }
                        xobjects.AppendFormat("/Im{0} {1} 0 R ", images.Count, 5 + pages.Count * 2 + images.Count);
                        content.AppendFormat(CultureInfo.InvariantCulture, "q {0:0.##} 0 0 {1:0.##} {2:0.##} {3:0.##} cm /Im{4} Do Q\n", line.Width * k, line.Height * k, (page.Left + line.Left) * k, (page.Height - page.Top - line.Top - line.Height) * k, images.Count);
                    }
                    else
                    {
                        string text = string.Concat(Encoding.BigEndianUnicode.GetBytes(line.Text.Select(c => c < 32 ? '?' : c).ToArray()).Select(b => b.ToString("X2")));
                        // Every text line is drawn in 9-point STSong-Light here, whatever the
                        // report's Font is; XtraReports draws each control in its own font.
                        content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 9 Tf {0:0.##} {1:0.##} Td <{2}> Tj ET\n", (page.Left + line.Left) * k, (page.Height - page.Top - line.Top - 16) * k, text);
                    }
                }
                objects.Add(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R >> /XObject << {3}>> >> /Contents {2} 0 R >>", page.Width * k, page.Height * k, objects.Count + 2, xobjects));
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "endstream");
            }
            objects.AddRange(images);
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            byte[] bytes = latin.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// 图片：PageRange 所选各页（为空时全部）自上而下画在一张图上
        /// </summary>
        public static void WriteImage(List<Page> pages, Stream stream, ImageExportOptions options)
        {
            List<Page> selected = SelectPages(pages, options.PageRange);
            float k = options.Resolution / 100f;
            int width = (int)Math.Ceiling(selected.Max(p => p.Width) * k);
            int height = (int)Math.Ceiling(selected.Sum(p => p.Height) * k);
            using (Bitmap bitmap = new Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(System.Drawing.FontFamily.GenericSansSerif, 0.125f * options.Resolution, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                float offset = 0;
                foreach (Page page in selected)
                {
                    foreach (PageLine line in page.Lines)
                    {
                        RectangleF rect = new RectangleF((page.Left + line.Left) * k, offset + (page.Top + line.Top) * k, line.Width * k, line.Height * k);
                        if (line.Image != null)
                        {
                            using (MemoryStream ms = new MemoryStream(line.Image))
                            using (Image image = Image.FromStream(ms))
                            {
                                g.DrawImage(image, rect);
                            }
                        }
                        else
                        {
                            g.DrawString(line.Text, font, Brushes.Black, rect.Location);
                        }
                    }
                    offset += page.Height * k;
                }
                bitmap.SetResolution(options.Resolution, options.Resolution);
                bitmap.Save(stream, options.Format);
            }
        }

        private static List<Page> SelectPages(List<Page> pages, string range)
        {
            if (string.IsNullOrEmpty(range))
            {
                return pages;
            }
            List<Page> result = new List<Page>();
            foreach (string part in range.Split(','))
            {
                string[] bounds = part.Split('-');
                int from = int.Parse(bounds[0].Trim());
                int to = int.Parse(bounds[bounds.Length - 1].Trim());
                for (int i = from; i <= to && i <= pages.Count; i++)
                {
                    result.Add(pages[i - 1]);
                }
            }
            return result;
        }

        /// <summary>
        /// HTML：每页一个 div；EmbedImagesInHTML 时图片以 data URI 嵌入
        /// </summary>
        public static void WriteHtml(List<Page> pages, Stream stream, HtmlExportOptions options)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<!DOCTYPE html>\n<html>\n<head><meta charset=\"{0}\"></head>\n<body>\n", options.CharacterSet);
            foreach (Page page in pages)
            {
                html.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width:{0:0}px;min-height:{1:0}px;padding:{2:0}px {3:0}px\">\n", page.Width * 0.96f, page.Height * 0.96f, page.Top * 0.96f, page.Left * 0.96f);
                foreach (PageLine line in page.Lines)
                {
                    if (line.Image == null)
                    {
                        html.Append("<div>").Append(string.Join("&nbsp;&nbsp;", line.Cells.Select(c => c.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")))).Append("</div>\n");
                    }
                    else
                    {
                        // With EmbedImagesInHTML false the img tag gets no src and the image bytes
                        // are written nowhere, while XtraReports saves such images as separate
                        // files beside the page and links to them.
                        string src = options.EmbedImagesInHTML ? " src=\"data:image;base64," + Convert.ToBase64String(line.Image) + "\"" : string.Empty;
                        html.AppendFormat(CultureInfo.InvariantCulture, "<img{0} width=\"{1:0}\" height=\"{2:0}\">\n", src, line.Width * 0.96f, line.Height * 0.96f);
                    }
                }
                html.Append("</div>\n");
            }
            html.Append("</body>\n</html>\n");
            byte[] bytes = Encoding.GetEncoding(options.CharacterSet).GetBytes(html.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// XLS：每行一行，各值一格
        /// </summary>
        public static void WriteXls(List<Page> pages, string path, XlsExportOptions options)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            sheet.DisplayGridlines = options.ShowGridLines;
            int index = 0;
            foreach (PageLine line in pages.SelectMany(p => p.Lines))
            {
                IRow row = sheet.CreateRow(index++);
                for (int c = 0; line.Cells != null && c < line.Cells.Length; c++)
                {
                    row.CreateCell(c).SetCellValue(line.Cells[c]);
                }
            }
            using (FileStream stream = File.Create(path))
            {
                book.Write(stream);
            }
        }

        /// <summary>
        /// RTF：每行一段，各值以制表符分隔，页间分页
        /// </summary>
        public static void WriteRtf(List<Page> pages, string path)
        {
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 SimSun;}}\\f0\\fs18\n");
            for (int i = 0; i < pages.Count; i++)
            {
                if (i > 0)
                {
                    rtf.Append("\\page\n");
                }
                foreach (PageLine line in pages[i].Lines.Where(l => l.Cells != null))
                {
                    foreach (char c in string.Join("\t", line.Cells))
                    {
                        if (c == '\\' || c == '{' || c == '}')
                        {
                            rtf.Append('\\').Append(c);
                        }
                        else if (c == '\t')
                        {
                            rtf.Append("\\tab ");
                        }
                        else if (c > 127)
                        {
                            rtf.Append("\\u").Append((short)c).Append('?');
                        }
                        else
                        {
                            rtf.Append(c);
                        }
                    }
                    rtf.Append("\\par\n");
                }
            }
            rtf.Append('}');
            File.WriteAllText(path, rtf.ToString(), Encoding.ASCII);
        }
    }
}
