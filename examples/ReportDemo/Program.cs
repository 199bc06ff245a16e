/*
 * Runs the report workflow end to end against a freshly created SQLite database. It loads the
 * schema script plus a small visit table and registers two reports whose SQL takes a @dept
 * parameter. It then writes a one-band template for each report, uploads each template, deletes
 * the local copy and downloads all reports. Finally it builds the main report with dept = 内科 and
 * exports it as PDF and HTML.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using DevExpress.XtraReports.UI;
using EVDANO.Reports;
using Mono.Data.Sqlite;

namespace ReportDemo
{
    /// <summary>
    /// 示例：建库、保存报表与子报表、保存并上传下载模板、带参数生成报表、导出 PDF 与 HTML
    /// </summary>
    class Program
    {
        static void Main()
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            // Deleting the file named by the connection string's Data Source makes every run start
            // from an empty database; File.Delete does nothing when the file is absent.
            File.Delete(new SqliteConnectionStringBuilder(connectionString).DataSource);
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                // The schema script is read from the program's base directory and runs in the same
                // command as the demo table. Of the three visits, two are in 内科 (fees 30 and 45),
                // so with dept = 内科 the main query yields one row (内科, 2) and the second query
                // yields two rows.
                new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportSchema.sql"))
                    + "create table visit (dept nvarchar(20), patient nvarchar(20), fee int);"
                    + "insert into visit values ('内科', 'Zhang San', 30), ('内科', 'Li Si', 45), ('外科', 'Wang Wu', 80);", conn).ExecuteNonQuery();
            }

            ReportManager manager = new ReportManager();
            manager.Report_Save(new EntityReport { rep_name = "门诊日报", rep_sql = "select dept, count(*) as visits from visit where dept = @dept group by dept" });
            manager.Report_Save(new EntityReport { rep_name = "门诊日报_1", rep_sql = "select patient, fee from visit where dept = @dept" });

            XReportControllerFactory factory = new XReportControllerFactory();
            // The main template's detail band holds one subreport control named after the second
            // report; the second template's band is left empty.
            SaveTemplate(factory, manager, "门诊日报", new XRSubreport { Name = "门诊日报_1", WidthF = 1800, HeightF = 60 });
            SaveTemplate(factory, manager, "门诊日报_1");
            foreach (string name in new[] { "门诊日报", "门诊日报_1" })
            {
                Console.WriteLine("上传 {0}：{1}", name, manager.UploadReport(name, "默认", 0));
                // Because the local .repx is removed right after its upload, the run goes through
                // DownloadAllReport before the report is built.
                File.Delete(Path.Combine(manager.LocalReportDir, name + ".repx"));
            }
            manager.DownloadAllReport();

            PreparedReport report = manager.BuildPreparedReport("门诊日报", "默认", new List<ReportSqlParameter> { new ReportSqlParameter("dept", "内科") });
            Console.WriteLine("页数：" + report.PagesCount);

            string output = Path.Combine(Environment.CurrentDirectory, "ReportDemoOutput");
            Directory.CreateDirectory(output);
            report.Exporter.SaveAsPDF(Path.Combine(output, "门诊日报.pdf"));
            report.Exporter.SaveAsHtml(Path.Combine(output, "门诊日报.html"));
            Console.WriteLine("已导出到 " + output);
        }

        static void SaveTemplate(XReportControllerFactory factory, ReportManager manager, string name, params XRControl[] controls)
        {
            XReportController ctrl = factory.New();
            DetailBand detail = new DetailBand { Name = "detailBand1", HeightF = 60 };
            detail.Controls.AddRange(controls);
            ctrl.ReportObject.Bands.Add(detail);
            ctrl.SaveTemplate(Path.Combine(manager.LocalReportDir, name + ".repx"));
        }
    }
}
