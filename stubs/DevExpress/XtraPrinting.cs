// 代用品（stand-in）：DevExpress XtraReports 8.2 的打印与导出部分（DevExpress.XtraPrinting、DevExpress.Utils）。
// 真正的报表引擎在此无法获得；这里只有本项目用到的成员，按它们的调用写成。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace DevExpress.Utils
{
    /// <summary>
    /// 浮点坐标
    /// </summary>
    public struct PointFloat
    {
        public PointFloat(float x, float y)
            : this()
        {
            this.X = x;
            this.Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}

namespace DevExpress.XtraPrinting
{
    public enum ImageSizeMode
    {
        Normal,
        StretchImage
    }

    public enum VerticalContentSplitting
    {
        Exact,
        Smart
    }

    public enum ImageExportMode
    {
        SingleFile,
        SingleFilePageByPage,
        DifferentFiles
    }

    /// <summary>
    /// 图片导出选项：PageRange 为空时导出全部页，如 "2" 或 "1-3"
    /// </summary>
    public class ImageExportOptions
    {
        public ImageExportOptions()
        {
            this.Format = ImageFormat.Png;
            this.Resolution = 96;
            this.PageRange = string.Empty;
        }

        public ImageFormat Format { get; set; }

        public int Resolution { get; set; }

        /// <summary>
        /// ExportMode is stored but not read, so all selected pages always go into one tall bitmap;
        /// in XtraReports, DifferentFiles writes each page to a separate file.
        /// </summary>
        public ImageExportMode ExportMode { get; set; }

        public string PageRange { get; set; }
    }

    public class HtmlExportOptions
    {
        public HtmlExportOptions()
        {
            this.CharacterSet = "UTF-8";
        }

        public string CharacterSet { get; set; }

        public bool RemoveSecondarySymbols { get; set; }

        public bool EmbedImagesInHTML { get; set; }
    }

    public class XlsExportOptions
    {
        public bool ShowGridLines { get; set; }
    }

    public class PrintProgressEventArgs : EventArgs
    {
        public PrintProgressEventArgs(int pageIndex)
        {
            this.PageIndex = pageIndex;
        }

        public int PageIndex { get; private set; }
    }

    public delegate void PrintProgressEventHandler(object sender, PrintProgressEventArgs e);

    /// <summary>
    /// 新建报表所用的默认边距
    /// </summary>
    public class XtraPageSettingsBase
    {
        public static readonly Margins DefaultMinMargins = new Margins(0, 0, 0, 0);

        public static readonly Margins DefaultMargins = new Margins(100, 100, 100, 100);
    }

    /// <summary>
    /// 报表的打印系统；其页面设置即报表的边距
    /// </summary>
    public class PrintingSystem
    {
        internal PrintingSystem(Func<Margins> margins)
        {
            this.PageSettings = new XtraPageSettings(margins);
        }

        public XtraPageSettings PageSettings { get; private set; }
    }

    public class XtraPageSettings
    {
        private readonly Func<Margins> margins;

        internal XtraPageSettings(Func<Margins> margins)
        {
            this.margins = margins;
            this.MinMargins = new Margins(0, 0, 0, 0);
        }

        public Margins MinMargins { get; private set; }

        public int TopMargin { get { return this.margins().Top; } set { this.margins().Top = value; } }

        public int BottomMargin { get { return this.margins().Bottom; } set { this.margins().Bottom = value; } }

        public int LeftMargin { get { return this.margins().Left; } set { this.margins().Left = value; } }

        public int RightMargin { get { return this.margins().Right; } set { this.margins().Right = value; } }
    }

    /// <summary>
    /// 文档的一页；尺寸以百分之一英寸计
    /// </summary>
    public class Page
    {
        internal Page(float width, float height, float left, float top)
        {
            this.Width = width;
            this.Height = height;
            this.Left = left;
            this.Top = top;
            this.Lines = new List<PageLine>();
        }

        internal float Width { get; private set; }

        internal float Height { get; private set; }

        internal float Left { get; private set; }

        internal float Top { get; private set; }

        internal List<PageLine> Lines { get; private set; }
    }

    /// <summary>
    /// 页中的一行：一行数据的值，或一张图片
    /// </summary>
    internal class PageLine
    {
        public string[] Cells;
        public byte[] Image;
        public float Left;
        public float Top;
        public float Width;
        public float Height;

        public string Text
        {
            get { return this.Cells == null ? string.Empty : string.Join("  ", this.Cells); }
        }
    }
}
