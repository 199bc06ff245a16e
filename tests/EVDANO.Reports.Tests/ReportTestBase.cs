/*
 * Shared fixture for the report tests. The static constructor recreates the SQLite report database
 * from ReportSchema.sql once per test process. Each test instance then empties the report tables,
 * rebuilds a small patient table, clears the template caches and gets a fresh temporary report
 * folder, which Dispose deletes. Helpers save report definitions, save .repx templates that
 * contain named subreports, load them with data, build two-column tables and read exported
 * documents back as text lines. Parallel runs are disabled because every test shares the one
 * database file and the static caches.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraReports.UI;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVDANO.Reports.Tests
{
    /// <summary>
    /// 每个测试：空的报表库（由 ReportSchema.sql 建立）、空的模板缓存、新的本地报表目录
    /// </summary>
    public abstract class ReportTestBase : IDisposable
    {
        private static readonly string ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];

        static ReportTestBase()
        {
            // Deletes the database file named by the connection string, so the schema script
            // always runs against an empty database.
            File.Delete(new SqliteConnectionStringBuilder(ConnectionString).DataSource);
            Exec(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportSchema.sql")));
        }

        protected readonly ReportManager Manager = new ReportManager();
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "evdano-" + Guid.NewGuid().ToString("N"));

        protected ReportTestBase()
        {
            // xUnit creates a new instance for each test, so this runs before every test and no
            // rows carry over between tests.
            Exec("delete from SYS_REPORT; delete from SYS_REPORT_TEMPLATE; delete from SYS_REPORT_SERIES; drop table if exists patient");
            Exec("create table patient (id int, name nvarchar(50), dept nvarchar(50), item nvarchar(50), amount int)");
            // Patient 1 has two 内科 items (10 and 20) and patient 2 has one 外科 item (5); the
            // data-source tests rely on exactly these rows.
            Exec("insert into patient values (1, '张三', '内科', '药费', 10), (1, '张三', '内科', '床位', 20), (2, 'Li', '外科', '药费', 5)");
            // Both template caches are static and would otherwise keep templates loaded by an
            // earlier test.
            CacheServerRepTemplate.Current.Clear();
            ReportManager.ListRepTemoList = new List<EntityRepTemplate>();
            Directory.CreateDirectory(this.Dir);
            this.Manager.LocalReportDir = this.Dir;
        }

        public void Dispose()
        {
            foreach (string file in Directory.GetFiles(this.Dir))
            {
                // Read-only files, such as the one the import test creates, would make the
                // recursive delete fail, so their attributes are reset first.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(this.Dir, true);
        }

        public static object Exec(string sql)
        {
            using (SqliteConnection conn = new SqliteConnection(ConnectionString))
            {
                conn.Open();
                // ExecuteScalar runs the whole batch and returns only the first column of the
                // first row, so one call can run several statements.
                return new SqliteCommand(sql, conn).ExecuteScalar();
            }
        }

        protected EntityReport SaveReport(string name, string sql)
        {
            EntityReport rep = new EntityReport { rep_name = name, rep_sql = sql };
            this.Manager.Report_Save(rep);
            return rep;
        }

        /// <summary>
        /// 新建模板：明细带中放入指定名称的子报表控件，保存到本地报表目录
        /// </summary>
        protected string SaveTemplate(string name, params string[] subreports)
        {
            ReportController ctrl = new XReportControllerFactory().New();
            DetailBand detail = new DetailBand { Name = "detailBand1", HeightF = 25 };
            // Each subreport name becomes an XRSubreport 600 wide and 25 high in the single detail
            // band.
            detail.Controls.AddRange(subreports.Select(s => (XRControl)new XRSubreport { Name = s, WidthF = 600, HeightF = 25 }).ToArray());
            ((XtraReport)ctrl.ReportObject).Bands.Add(detail);
            string path = Path.Combine(this.Dir, name + ".repx");
            ctrl.SaveTemplate(path);
            return path;
        }

        /// <summary>
        /// 文档各行（经 HTML 导出读出，各值以空格分隔）
        /// </summary>
        protected static List<string> Lines(PreparedReport report)
        {
            string html = Encoding.UTF8.GetString(report.Exporter.ExportToHtml());
            // Each <div> is one document line; a double non-breaking space becomes one separator
            // space before the entities are decoded.
            return Regex.Matches(html, "<div>(.*?)</div>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value.Replace("&nbsp;&nbsp;", " "))).ToList();
        }

        protected ReportController LoadTemplate(string name, object data, params string[] subreports)
        {
            ReportController ctrl = new XReportControllerFactory().Load(this.SaveTemplate(name, subreports), null);
            ctrl.DataSource = data;
            return ctrl;
        }

        /// <summary>
        /// Rows are given as alternating id and name, so Table(1, "a", 2, "b") gives two rows; an
        /// odd count fails on rows[i + 1].
        /// </summary>
        protected static DataTable Table(params object[] rows)
        {
            DataTable table = new DataTable("report");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name");
            for (int i = 0; i < rows.Length; i += 2)
            {
                table.Rows.Add(rows[i], rows[i + 1]);
            }
            return table;
        }
    }
}
