/*
 * Tests how ReportManager stores templates and fetches report data, using the shared SQLite
 * database and the per-test folder. Template tests cover uploading local template files into
 * SYS_REPORT_TEMPLATE, the server template cache, downloading back to files, file naming, import
 * and export. Data tests build tables and data sets from a report's SQL, with bound parameters,
 * optional parts, sections, a second SQL, pivoting, the Local and Lite deploy modes and offline
 * XML. WriteRepx, ReadRepx and UploadAndRemove stage files in the folder, while Pars and Column
 * build parameters and read results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using EVDANO.DAC;
using Xunit;

namespace EVDANO.Reports.Tests
{
    public class TemplateDataTests : ReportTestBase
    {
        private void WriteRepx(string fileName, string content)
        {
            File.WriteAllText(Path.Combine(this.Dir, fileName), content);
        }

        private string ReadRepx(string fileName)
        {
            return File.ReadAllText(Path.Combine(this.Dir, fileName));
        }

        [Fact]
        public void UploadReport_InsertsOrUpdatesByNameSeriesAndVersion_AndClearsTheServerCache()
        {
            this.SaveReport("rep", "select 1");
            this.WriteRepx("rep.repx", "v0");
            this.WriteRepx("rep#2.repx", "v2");
            // An empty string means success; version 0 reads rep.repx and version 2 reads
            // rep#2.repx.
            Assert.Equal(string.Empty, this.Manager.UploadReport("rep", "默认", 0));
            Assert.Equal(string.Empty, this.Manager.UploadReport("rep", "默认", 2));
            // The cache returns the highest version, 2, so its content is "v2".
            Assert.Equal("v2", Encoding.UTF8.GetString(CacheServerRepTemplate.Current.GetLatestRep("rep").tmp_template));

            this.WriteRepx("rep#2.repx", "v2 again");
            // A second upload of the same name, series and version updates the row rather than
            // adding one, so the count stays 2 (versions 0 and 2). The cache also gives the new
            // content, showing that upload clears it.
            this.Manager.UploadReport("rep", "默认", 2);
            Assert.Equal("v2 again", Encoding.UTF8.GetString(CacheServerRepTemplate.Current.GetLatestRep("rep").tmp_template));
            Assert.Equal(2, Convert.ToInt32(Exec("select count(*) from SYS_REPORT_TEMPLATE")));

            // A missing file returns a message naming the expected file, and no row is added.
            Assert.Equal("找不到报表文件：none#1.repx", this.Manager.UploadReport("none", "默认", 1));
            Assert.Equal(2, Convert.ToInt32(Exec("select count(*) from SYS_REPORT_TEMPLATE")));
        }

        [Fact]
        public void CacheServerRepTemplate_GivesTheHighestVersion_LoadedOnceUntilCleared()
        {
            this.SaveReport("rep", "select 1");
            // Rows are inserted directly, bypassing upload, with versions 1 and 3.
            Exec("insert into SYS_REPORT_TEMPLATE (rep_name, tmp_sername, tmp_verison, tmp_repsystem) values ('rep', '默认', 1, 'XtraReport'), ('rep', '默认', 3, 'XtraReport')");
            Assert.Equal(3, CacheServerRepTemplate.Current.GetLatestRep("rep").tmp_verison);

            Exec("insert into SYS_REPORT_TEMPLATE (rep_name, tmp_sername, tmp_verison, tmp_repsystem) values ('rep', '默认', 5, 'XtraReport')");
            // Version 5 is not seen because the first lookup already loaded the cache, which keeps
            // its contents until Clear.
            Assert.Equal(3, CacheServerRepTemplate.Current.GetLatestRep("rep").tmp_verison);
            CacheServerRepTemplate.Current.Clear();
            Assert.Equal(5, CacheServerRepTemplate.Current.GetLatestRep("rep").tmp_verison);
            Assert.Null(CacheServerRepTemplate.Current.GetLatestRep("none"));
        }

        /// <summary>
        /// The file name comes from GenerateReportFileName so the upload finds it. The local file
        /// is deleted afterwards, so only a download can bring it back.
        /// </summary>
        private void UploadAndRemove(string name, int version, string content)
        {
            string fileName = this.Manager.GenerateReportFileName(name, "默认", version, EnumReportSystem.XtraReport);
            this.WriteRepx(fileName, content);
            this.Manager.UploadReport(name, "默认", version);
            File.Delete(Path.Combine(this.Dir, fileName));
        }

        [Fact]
        public void DownloadAllReport_WritesEveryTemplateButTheNotAutoUpdatedOnes()
        {
            this.SaveReport("rep", "select 1");
            this.SaveReport("NOT_UPDATED", "select 1");
            this.UploadAndRemove("rep", 0, "a");
            this.UploadAndRemove("rep", 3, "b");
            this.UploadAndRemove("NOT_UPDATED", 0, "c");

            // Rep's versions 0 and 3 are written with their own content and NOT_UPDATED is
            // skipped, yet the static list still holds all three templates.
            this.Manager.DownloadAllReport();
            Assert.Equal(new[] { "a", "b" }, new[] { this.ReadRepx("rep.repx"), this.ReadRepx("rep#3.repx") });
            Assert.False(File.Exists(Path.Combine(this.Dir, "NOT_UPDATED.repx")));
            Assert.Equal(3, ReportManager.ListRepTemoList.Count);
        }

        [Fact]
        public void DownloadReport_WritesThatReportsTemplates()
        {
            this.SaveReport("rep", "select 1");
            this.SaveReport("other", "select 1");
            this.UploadAndRemove("rep", 0, "a");
            this.UploadAndRemove("other", 0, "b");

            this.Manager.DownloadReport("rep");
            // Only the requested report's template is written to the folder.
            Assert.Equal(new[] { "rep.repx" }, Directory.GetFiles(this.Dir).Select(Path.GetFileName));
        }

        [Fact]
        public void GenerateReportFileName_NamesByVersionAndReportSystem()
        {
            // Version 0 has no suffix, other versions add "#version", FastReport uses ".fr" and
            // JPG is rejected.
            Assert.Equal("rep.repx", this.Manager.GenerateReportFileName("rep", "默认", 0, EnumReportSystem.XtraReport));
            Assert.Equal("rep#2.repx", this.Manager.GenerateReportFileName("rep", "默认", 2, EnumReportSystem.XtraReport));
            Assert.Equal("rep.fr", this.Manager.GenerateReportFileName("rep", "默认", 0, EnumReportSystem.FastReport));
            Assert.Throws<NotSupportedException>(() => this.Manager.GenerateReportFileName("rep", "默认", 0, EnumReportSystem.JPG));
        }

        [Fact]
        public void Import_CopiesOverAReadOnlyTemplate_OrThrowsForAMissingSource()
        {
            string source = Path.Combine(this.Dir, "source.xml");
            File.WriteAllText(source, "new");
            this.WriteRepx("rep.repx", "old");
            // The target is read-only, so Import must overwrite a read-only file.
            File.SetAttributes(Path.Combine(this.Dir, "rep.repx"), FileAttributes.ReadOnly);

            this.Manager.Import("rep", "默认", source);
            Assert.Equal("new", this.ReadRepx("rep.repx"));
            Assert.Throws<FileNotFoundException>(() => this.Manager.Import("rep", "默认", source + ".none"));
        }

        [Fact]
        public void Export_WritesTemplateSqlAndParameters_AndReportsMissingTemplates()
        {
            this.SaveReport("rep", "select 1");
            this.WriteRepx("rep.repx", "layout");
            string folder = Path.Combine(this.Dir, "export");
            // The list entries carry no SQL, so the "select 1" in rep.sql must come from the saved
            // report. The entry "none" has no template and so goes into the error text.
            List<EntityReport> list = new List<EntityReport> { new EntityReport { rep_name = "rep", rep_param = "<pars />" }, new EntityReport { rep_name = "none" } };

            string errors = this.Manager.Export(list, "默认", folder);
            // The returned errors are compared after trimming surrounding whitespace.
            Assert.Equal("未找到报表文件：none.repx", errors.Trim());
            Assert.Equal(new[] { "rep.par", "rep.repx", "rep.sql" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("select 1", File.ReadAllText(Path.Combine(folder, "rep.sql")));
        }

        /// <summary>
        /// Takes alternating names and values; an odd count fails on nameValues[i + 1].
        /// </summary>
        private static List<ReportSqlParameter> Pars(params object[] nameValues)
        {
            List<ReportSqlParameter> pars = new List<ReportSqlParameter>();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                pars.Add(new ReportSqlParameter((string)nameValues[i], nameValues[i + 1]));
            }
            return pars;
        }

        private static List<string> Column(DataTable table, int column)
        {
            // Reads one column by index as strings; DBNull becomes "".
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToList();
        }

        [Fact]
        public void GetReportDataSource_BindsParameters_DropsEmptyOptionalParts_AndReplacesStrings()
        {
            // Braced parts are optional. Id 1 keeps its part, while the empty dept drops "{and
            // dept = @dept}". With ReplaceString set, "amount desc" is inserted as SQL text, so 床位
            // (20) comes before 药费 (10).
            this.SaveReport("q", "select name || item from patient where 1 = 1 {and id = @id} {and dept = @dept} order by @order");
            List<ReportSqlParameter> pars = Pars("id", 1, "dept", "", "order", "amount desc");
            pars[2].ReplaceString = true;
            Assert.Equal(new[] { "张三床位", "张三药费" }, Column(this.Manager.GetReportDataSource("q", pars), 0));
        }

        [Fact]
        public void GetReportMutDataSource_SectionsAndSecondSqlGiveDataSets()
        {
            // Each "<--name-->" marker starts a section that becomes a table of that name, after a
            // leading "hospital" table. With id 2, items gives 药费, and GetReportDataSource gives
            // main's row, Li.
            this.SaveReport("sections", "<--main-->select name from patient where id = @id <--items-->select item from patient where id = @id");
            DataSet sections = (DataSet)this.Manager.GetReportMutDataSource("sections", Pars("id", 2));
            Assert.Equal(new[] { "hospital", "main", "items" }, sections.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.Equal(new[] { "药费" }, Column(sections.Tables["items"], 0));
            Assert.Equal(new[] { "Li" }, Column(this.Manager.GetReportDataSource("sections", Pars("id", 2)), 0));

            // rep_sql fills table "table" and rep_sql2 fills "table2".
            this.Manager.Report_Save(new EntityReport { rep_name = "two", rep_sql = "select name from patient where id = 2", rep_sql2 = "select dept from patient where id = 2" });
            DataSet two = (DataSet)this.Manager.GetReportMutDataSource("two", Pars());
            Assert.Equal(new[] { "Li", "外科" }, new[] { two.Tables["table"].Rows[0][0], two.Tables["table2"].Rows[0][0] });
        }

        [Fact]
        public void GetReportMutDataSource_PivotsRowsIntoColumnsByTheReportParameters()
        {
            StringWriter param = new StringWriter();
            // The pivot settings are stored as XML-serialized parameters in rep_param.
            new XmlSerializer(typeof(List<ReportSqlParameter>)).Serialize(param, Pars("ColumnGroup", "name", "ColumnItem", "item", "ColumnValue", "amount"));
            this.Manager.Report_Save(new EntityReport { rep_name = "pivot", rep_sql = "select name, dept, item, amount from patient", rep_param = param.ToString() });

            DataTable table = (DataTable)this.Manager.GetReportMutDataSource("pivot", Pars());
            // Item values become columns in the order first seen, and amount fills them. Name and
            // dept stay, and the item and amount columns are removed.
            Assert.Equal(new[] { "name", "dept", "药费", "床位" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "张三", "内科", "10", "20" }, table.Rows[0].ItemArray.Select(Convert.ToString));
            // Li has no 床位 amount, so that cell is empty.
            Assert.Equal(new[] { "Li", "外科", "5", "" }, table.Rows[1].ItemArray.Select(Convert.ToString));
        }

        [Fact]
        public void LocalMode_RunsTheSqlWithTheManagersConnection_OracleBindingColonNames()
        {
            // In Local mode the Oracle dialect binds ":id"-style names, and the empty dept still
            // drops its optional part; the result table is named "table1".
            this.Manager.DeployMode = EnumReportDeployMode.Local;
            this.Manager.ReportConnectionDialect = EnumDialect.Oracle;
            this.SaveReport("ora", "select name from patient where id = :id {and dept = :dept}");
            DataTable table = this.Manager.GetReportDataSource("ora", Pars("id", 2, "dept", ""));
            Assert.Equal("table1", table.TableName);
            Assert.Equal(new[] { "Li" }, Column(table, 0));
        }

        [Fact]
        public void LiteMode_RunsTheReportsSqlFile()
        {
            // In Lite mode no report is saved; the SQL is read from "<name>.sql" in the report
            // folder.
            this.Manager.DeployMode = EnumReportDeployMode.Lite;
            File.WriteAllText(Path.Combine(this.Dir, "lite.sql"), "select dept from patient where id = @id");
            Assert.Equal(new[] { "外科" }, Column((DataTable)this.Manager.GetReportMutDataSource("lite", Pars("id", 2)), 0));
        }

        [Fact]
        public void GetOffLineDataSource_ReadsTheDataXml_OrGivesAnEmptyDataSet()
        {
            // Offline data is read from "<name>_data.xml"; column 1 of the "report" table is name.
            // A report with no file gives a DataSet with no tables.
            new DataSet { Tables = { Table(1, "离线") } }.WriteXml(Path.Combine(this.Dir, "off_data.xml"));
            Assert.Equal(new[] { "离线" }, Column(this.Manager.GetOffLineDataSource("off").Tables["report"], 1));
            Assert.Empty(this.Manager.GetOffLineDataSource("none").Tables.Cast<DataTable>());
        }
    }
}
