// 代用品（stand-in）：DevExpress XtraReports 8.2 的报表部分（DevExpress.XtraReports.UI、.Parameters）。
// 真正的报表引擎在此无法获得；这里只有本项目用到的成员，按它们的调用写成：
// 布局存为本代用品自己的 XML；明细带每行数据打印一行（byte[] 除外），子报表打印其报表源的行，
// 图片框打印绑定的 byte[] 图片；各行按页高减边距分页。
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public Parameter()
        {
            this.Visible = true;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public bool Visible { get; set; }
    }

    public class ParameterCollection : Collection<Parameter>
    {
        /// <summary>
        /// 按名称取参数，没有时为 null
        /// </summary>
        public Parameter this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum ReportUnit
    {
        HundredthsOfAnInch,
        TenthsOfAMillimeter
    }

    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            this.PropertyName = propertyName;
            this.DataSource = dataSource;
            this.DataMember = dataMember;
        }

        public string PropertyName { get; private set; }

        public object DataSource { get; private set; }

        public string DataMember { get; private set; }
    }

    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl owner;

        internal XRControlCollection(XRControl owner)
        {
            this.owner = owner;
        }

        public void AddRange(XRControl[] controls)
        {
            foreach (XRControl control in controls)
            {
                this.Add(control);
            }
        }

        protected override void InsertItem(int index, XRControl item)
        {
            item.Parent = this.owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// 控件：名称、位置、大小、数据绑定与子控件
    /// </summary>
    public class XRControl
    {
        public XRControl()
        {
            this.Controls = new XRControlCollection(this);
            this.DataBindings = new List<XRBinding>();
        }

        public string Name { get; set; }

        public float LeftF { get; set; }

        public float TopF { get; set; }

        public float WidthF { get; set; }

        public float HeightF { get; set; }

        public PointFloat LocationFloat
        {
            get { return new PointFloat(this.LeftF, this.TopF); }
            set { this.LeftF = value.X; this.TopF = value.Y; }
        }

        public SizeF SizeF
        {
            get { return new SizeF(this.WidthF, this.HeightF); }
            set { this.WidthF = value.Width; this.HeightF = value.Height; }
        }

        public XRControl Parent { get; internal set; }

        public XRControlCollection Controls { get; private set; }

        public List<XRBinding> DataBindings { get; private set; }

        public event PrintEventHandler BeforePrint;

        /// <summary>
        /// 触发 BeforePrint，返回是否打印
        /// </summary>
        internal bool OnBeforePrint()
        {
            PrintEventArgs e = new PrintEventArgs();
            if (this.BeforePrint != null)
            {
                this.BeforePrint(this, e);
            }
            return !e.Cancel;
        }
    }

    public class Band : XRControl
    {
    }

    public class TopMarginBand : Band
    {
    }

    public class DetailBand : Band
    {
    }

    public class BottomMarginBand : Band
    {
    }

    public class XRSubreport : XRControl
    {
        public XtraReport ReportSource { get; set; }
    }

    public class XRPictureBox : XRControl
    {
        public ImageSizeMode Sizing { get; set; }
    }

    public class BandCollection : Collection<Band>
    {
        public void AddRange(Band[] bands)
        {
            foreach (Band band in bands)
            {
                this.Add(band);
            }
        }
    }

    /// <summary>
    /// 报表：页面设置、带区、数据源，生成文档、打印与导出
    /// </summary>
    public class XtraReport : Component, ISupportInitialize
    {
        private const float LineHeight = 25f;
        private ReportUnit reportUnit;
        private PaperKind paperKind;
        private List<DataRow> rows;
        private DataRow currentRow;

        public XtraReport()
        {
            Margins m = XtraPageSettingsBase.DefaultMargins;
            this.Margins = new Margins(m.Left, m.Right, m.Top, m.Bottom);
            this.PaperKind = PaperKind.Letter;
            this.Bands = new BandCollection();
            this.Parameters = new ParameterCollection();
            this.Pages = new List<Page>();
            this.PrintingSystem = new PrintingSystem(() => this.Margins);
        }

        public BandCollection Bands { get; private set; }

        public ParameterCollection Parameters { get; private set; }

        public List<Page> Pages { get; private set; }

        public PrintingSystem PrintingSystem { get; private set; }

        public object DataSource { get; set; }

        public string FilterString { get; set; }

        public Margins Margins { get; set; }

        public bool Landscape { get; set; }

        public int PageWidth { get; set; }

        public int PageHeight { get; set; }

        /// <summary>
        /// Font is stored only; nothing in this stub's layout or export reads it, whereas
        /// XtraReports uses the report font for controls that set none of their own.
        /// </summary>
        public Font Font { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Not read by CreateDocument, which always moves a whole line to the next page; in
        /// XtraReports, Smart moves a control that would be cut to the next page and Exact splits
        /// it at the page edge.
        /// </summary>
        public VerticalContentSplitting VerticalContentSplitting { get; set; }

        /// <summary>
        /// Neither flag is read here, and Print shows no dialog or warning whatever they hold; in
        /// XtraReports, ShowPrintStatusDialog shows a status dialog while printing.
        /// </summary>
        public bool ShowPrintMarginsWarning { get; set; }

        public bool ShowPrintStatusDialog { get; set; }

        /// <summary>
        /// 纸张；非自定义纸张时同时设定页宽、页高
        /// </summary>
        public PaperKind PaperKind
        {
            get { return this.paperKind; }
            set
            {
                this.paperKind = value;
                Size size;
                // Only the five kinds in PaperSizes set the page size here; any other kind, Custom
                // included, keeps the previous PageWidth and PageHeight, while XtraReports sizes
                // the page for every standard paper kind.
                if (PaperSizes.TryGetValue(value, out size))
                {
                    this.PageWidth = (int)Math.Round(size.Width * this.Unit);
                    this.PageHeight = (int)Math.Round(size.Height * this.Unit);
                }
            }
        }

        /// <summary>
        /// 度量单位；改变时换算页面尺寸与边距
        /// </summary>
        public ReportUnit ReportUnit
        {
            get { return this.reportUnit; }
            set
            {
                float old = this.Unit;
                this.reportUnit = value;
                float k = this.Unit / old;
                this.PageWidth = (int)Math.Round(this.PageWidth * k);
                this.PageHeight = (int)Math.Round(this.PageHeight * k);
                this.Margins = new Margins((int)Math.Round(this.Margins.Left * k), (int)Math.Round(this.Margins.Right * k), (int)Math.Round(this.Margins.Top * k), (int)Math.Round(this.Margins.Bottom * k));
            }
        }

        /// <summary>
        /// 每百分之一英寸的报表单位数
        /// </summary>
        private float Unit
        {
            get { return this.reportUnit == ReportUnit.TenthsOfAMillimeter ? 2.54f : 1f; }
        }

        private static readonly Dictionary<PaperKind, Size> PaperSizes = new Dictionary<PaperKind, Size>
        {
            { PaperKind.A4, new Size(827, 1169) },
            { PaperKind.A3, new Size(1169, 1654) },
            { PaperKind.A5, new Size(583, 827) },
            { PaperKind.Letter, new Size(850, 1100) },
            { PaperKind.Legal, new Size(850, 1400) }
        };

        public event PrintEventHandler BeforePrint;

        public event EventHandler AfterPrint;

        public event PrintProgressEventHandler PrintProgress;

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        #region 数据

        /// <summary>
        /// 按 FilterString 过滤数据源的行（DataTable，或 DataSet 的各表依次）
        /// </summary>
        public void ApplyFiltering()
        {
            List<DataTable> tables = new List<DataTable>();
            if (this.DataSource is DataTable)
            {
                tables.Add((DataTable)this.DataSource);
            }
            else if (this.DataSource is DataSet)
            {
                tables.AddRange(((DataSet)this.DataSource).Tables.Cast<DataTable>());
            }
            // Apart from the [Parameters.name] substitution, the filter goes straight to DataView,
            // so it is read with DataColumn expression syntax rather than the criteria language
            // XtraReports parses; criteria functions such as StartsWith fail here.
            string filter = string.IsNullOrEmpty(this.FilterString) ? string.Empty
                : Regex.Replace(this.FilterString, @"\[Parameters\.(\w+)\]", m => Literal(this.Parameters[m.Groups[1].Value] == null ? null : this.Parameters[m.Groups[1].Value].Value));
            this.rows = new List<DataRow>();
            foreach (DataTable table in tables)
            {
                this.rows.AddRange(new DataView(table, filter, string.Empty, DataViewRowState.CurrentRows).Cast<DataRowView>().Select(v => v.Row));
            }
        }

        private static string Literal(object value)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }
            if (value is DateTime)
            {
                return "#" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }
            if (value is string || value is char || value is Guid)
            {
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int RowCount
        {
            get
            {
                if (this.rows == null)
                {
                    this.ApplyFiltering();
                }
                return this.rows.Count;
            }
        }

        /// <summary>
        /// 生成文档时当前行的列值
        /// </summary>
        public object GetCurrentColumnValue(string columnName)
        {
            if (this.currentRow == null || !this.currentRow.Table.Columns.Contains(columnName))
            {
                return null;
            }
            return this.currentRow[columnName];
        }

        public XRControl FindControl(string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            Stack<XRControl> stack = new Stack<XRControl>(this.Bands);
            while (stack.Count > 0)
            {
                XRControl control = stack.Pop();
                if (string.Equals(control.Name, name, comparison))
                {
                    return control;
                }
                foreach (XRControl child in control.Controls)
                {
                    stack.Push(child);
                }
            }
            return null;
        }

        #endregion

        #region 文档

        /// <summary>
        /// 生成文档：各行按页高减边距分页
        /// </summary>
        public void CreateDocument()
        {
            List<PageLine> lines = this.Render();
            this.Pages.Clear();
            float width = (this.Landscape ? this.PageHeight : this.PageWidth) / this.Unit;
            float height = (this.Landscape ? this.PageWidth : this.PageHeight) / this.Unit;
            float usable = height - (this.Margins.Top + this.Margins.Bottom) / this.Unit;
            Page page = new Page(width, height, this.Margins.Left / this.Unit, this.Margins.Top / this.Unit);
            float y = 0;
            foreach (PageLine line in lines)
            {
                if (page.Lines.Count > 0 && y + line.Height > usable)
                {
                    this.Pages.Add(page);
                    page = new Page(width, height, page.Left, page.Top);
                    y = 0;
                }
                line.Top = y;
                y += line.Height;
                page.Lines.Add(line);
            }
            this.Pages.Add(page);
        }

        /// <summary>
        /// 依次打印各带区，得到文档的各行（以百分之一英寸计）
        /// </summary>
        private List<PageLine> Render()
        {
            this.ApplyFiltering();
            List<PageLine> lines = new List<PageLine>();
            foreach (Band band in this.Bands)
            {
                if (band is DetailBand && this.DataSource != null)
                {
                    foreach (DataRow row in this.rows)
                    {
                        this.PrintBand(band, row, lines);
                    }
                }
                else
                {
                    this.PrintBand(band, null, lines);
                }
            }
            this.currentRow = null;
            return lines;
        }

        private void PrintBand(Band band, DataRow row, List<PageLine> lines)
        {
            this.currentRow = row;
            // Only the band's child controls get BeforePrint; the band's own BeforePrint is never
            // raised here, unlike XtraReports, where a band handler can cancel printing that band.
            List<XRControl> printed = band.Controls.Where(c => c.OnBeforePrint()).ToList();
            if (row != null)
            {
                string[] cells = row.ItemArray.Where(v => !(v is byte[])).Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray();
                if (cells.Length > 0)
                {
                    // Every data line is 25 units high whatever the band's HeightF is; XtraReports
                    // sizes each band from its height and prints what its controls show instead of
                    // the raw row values.
                    lines.Add(new PageLine { Cells = cells, Width = this.PageWidth / this.Unit, Height = LineHeight });
                }
            }
            foreach (XRControl control in printed)
            {
                this.PrintControl(control, row, lines);
            }
        }

        private void PrintControl(XRControl control, DataRow row, List<PageLine> lines)
        {
            XRSubreport sub = control as XRSubreport;
            if (sub != null && sub.ReportSource != null)
            {
                lines.AddRange(sub.ReportSource.Render());
            }
            if (control is XRPictureBox && row != null)
            {
                foreach (XRBinding binding in control.DataBindings.Where(b => b.PropertyName == "Image" && b.DataMember != null))
                {
                    string column = binding.DataMember.Substring(binding.DataMember.LastIndexOf('.') + 1);
                    if (row.Table.Columns.Contains(column) && row[column] is byte[])
                    {
                        lines.Add(new PageLine { Image = (byte[])row[column], Left = control.LeftF / this.Unit, Width = control.WidthF / this.Unit, Height = control.HeightF / this.Unit });
                    }
                }
            }
            foreach (XRControl child in control.Controls.Where(c => c.OnBeforePrint()).ToList())
            {
                this.PrintControl(child, row, lines);
            }
        }

        private void EnsureDocument()
        {
            if (this.Pages.Count == 0)
            {
                this.CreateDocument();
            }
        }

        /// <summary>
        /// 打印：这里没有打印机，依次触发 BeforePrint、每页的 PrintProgress、AfterPrint
        /// </summary>
        public void Print(string printerName)
        {
            // printerName is ignored; XtraReports sends the document to the printer of that name.
            this.EnsureDocument();
            if (this.BeforePrint != null)
            {
                this.BeforePrint(this, new PrintEventArgs());
            }
            for (int i = 0; i < this.Pages.Count; i++)
            {
                if (this.PrintProgress != null)
                {
                    this.PrintProgress(this, new PrintProgressEventArgs(i));
                }
            }
            if (this.AfterPrint != null)
            {
                this.AfterPrint(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 布局

        public void SaveLayoutToXml(string path)
        {
            // Parameters, FilterString, Font and the other report properties are not written, so
            // they are lost when the layout is loaded back; an XtraReports layout file keeps them.
            XElement root = new XElement("XtraReport",
                new XAttribute("ReportUnit", this.ReportUnit),
                new XAttribute("PaperKind", this.PaperKind),
                new XAttribute("PageWidth", this.PageWidth),
                new XAttribute("PageHeight", this.PageHeight),
                new XAttribute("Landscape", this.Landscape),
                new XAttribute("Margins", string.Join(",", this.Margins.Left, this.Margins.Right, this.Margins.Top, this.Margins.Bottom)),
                this.Bands.Select(WriteControl));
            root.Save(path);
        }

        private static XElement WriteControl(XRControl control)
        {
            return new XElement("Control",
                new XAttribute("Type", control.GetType().Name),
                new XAttribute("Name", control.Name ?? string.Empty),
                new XAttribute("LeftF", control.LeftF),
                new XAttribute("TopF", control.TopF),
                new XAttribute("WidthF", control.WidthF),
                new XAttribute("HeightF", control.HeightF),
                control.DataBindings.Select(b => new XElement("Binding", new XAttribute("PropertyName", b.PropertyName), new XAttribute("DataMember", b.DataMember ?? string.Empty))),
                control.Controls.Select(WriteControl));
        }

        public void LoadLayoutFromXml(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                this.LoadLayoutFromXml(stream, true);
            }
        }

        public void LoadLayoutFromXml(Stream stream, bool closeStream)
        {
            XElement root = XElement.Load(stream);
            if (closeStream)
            {
                stream.Close();
            }
            this.reportUnit = (ReportUnit)Enum.Parse(typeof(ReportUnit), (string)root.Attribute("ReportUnit"));
            this.PaperKind = (PaperKind)Enum.Parse(typeof(PaperKind), (string)root.Attribute("PaperKind"));
            this.PageWidth = (int)root.Attribute("PageWidth");
            this.PageHeight = (int)root.Attribute("PageHeight");
            this.Landscape = (bool)root.Attribute("Landscape");
            int[] m = ((string)root.Attribute("Margins")).Split(',').Select(int.Parse).ToArray();
            this.Margins = new Margins(m[0], m[1], m[2], m[3]);
            this.Bands.Clear();
            foreach (XElement element in root.Elements("Control"))
            {
                this.Bands.Add((Band)ReadControl(element));
            }
        }

        private static XRControl ReadControl(XElement element)
        {
            XRControl control = (XRControl)Activator.CreateInstance(typeof(XRControl).Assembly.GetType("DevExpress.XtraReports.UI." + (string)element.Attribute("Type"), true));
            control.Name = (string)element.Attribute("Name");
            control.LeftF = (float)element.Attribute("LeftF");
            control.TopF = (float)element.Attribute("TopF");
            control.WidthF = (float)element.Attribute("WidthF");
            control.HeightF = (float)element.Attribute("HeightF");
            foreach (XElement binding in element.Elements("Binding"))
            {
                control.DataBindings.Add(new XRBinding((string)binding.Attribute("PropertyName"), null, (string)binding.Attribute("DataMember")));
            }
            foreach (XElement child in element.Elements("Control"))
            {
                control.Controls.Add(ReadControl(child));
            }
            return control;
        }

        #endregion

        #region 导出

        public void ExportToPdf(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                this.ExportToPdf(stream);
            }
        }

        public void ExportToPdf(Stream stream)
        {
            this.EnsureDocument();
            DocumentExport.WritePdf(this.Pages, stream);
        }

        public void ExportToImage(string path, ImageExportOptions options)
        {
            using (FileStream stream = File.Create(path))
            {
                this.ExportToImage(stream, options);
            }
        }

        public void ExportToImage(Stream stream, ImageExportOptions options)
        {
            this.EnsureDocument();
            DocumentExport.WriteImage(this.Pages, stream, options);
        }

        public void ExportToHtml(string path, HtmlExportOptions options)
        {
            using (FileStream stream = File.Create(path))
            {
                this.ExportToHtml(stream, options);
            }
        }

        public void ExportToHtml(Stream stream, HtmlExportOptions options)
        {
            this.EnsureDocument();
            DocumentExport.WriteHtml(this.Pages, stream, options);
        }

        public void ExportToXls(string path, XlsExportOptions options)
        {
            this.EnsureDocument();
            DocumentExport.WriteXls(this.Pages, path, options);
        }

        public void ExportToRtf(string path)
        {
            this.EnsureDocument();
            DocumentExport.WriteRtf(this.Pages, path);
        }

        #endregion
    }
}
