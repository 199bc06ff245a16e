/*
 * Tests for the report definition store: saving and re-saving reports, listing them, reading their
 * SQL, soft deletion, and listing report series, in the default mode and in the Local and Lite
 * deploy modes. Each test starts from the ReportTestBase fixture (Manager, Dir, SaveReport, Exec).
 * Exec runs raw SQL, either to seed rows the manager must then list or to read back columns the
 * manager does not expose. In Lite mode, definitions are files in Dir, so those tests write and
 * check files instead of rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace EVDANO.Reports.Tests
{
    public class DefinitionTests : ReportTestBase
    {
        [Fact]
        public void Report_Save_InsertsThenUpdatesKeepingCreateTime()
        {
            // The four Chinese characters of the name give the four-letter pinyin code XSRB, one
            // initial per character. A first save must stamp create_time but leave lastupdate_time
            // empty.
            this.SaveReport("销售日报", "select * from patient");
            EntityReport saved = this.Manager.Report_GetAll().Single();
            Assert.Equal("XSRB", saved.pycode);
            Assert.Null(saved.lastupdate_time);
            Assert.True(saved.create_time > DateTime.Now.AddMinutes(-1));

            // Saving the same entity again must update it rather than insert a second row: Single
            // would throw on two rows. The save may fill lastupdate_time but must keep the
            // original create_time.
            saved.rep_desc = "每日销售";
            this.Manager.Report_Save(saved);
            EntityReport updated = this.Manager.Report_GetAll().Single();
            Assert.Equal("每日销售", updated.rep_desc);
            Assert.Equal(saved.create_time, updated.create_time);
            Assert.NotNull(updated.lastupdate_time);
        }
    

        [Fact]
        public void Report_GetAll_ListsUndeletedByCreateTime()
        {
            // Rows are inserted out of date order. The expected c, b, a is ascending create_time.
            // 'gone' has the same time as 'c', so only del_flag = 1 can exclude it.
            Exec("insert into SYS_REPORT (rep_name, del_flag, create_time) values ('b', 0, '2024-01-02 00:00:00'), ('a', 0, '2024-01-03 00:00:00'), ('c', 0, '2024-01-01 00:00:00'), ('gone', 1, '2024-01-01 00:00:00')");
            Assert.Equal(new[] { "c", "b", "a" }, this.Manager.Report_GetAll().Select(r => r.rep_name));
        }

        [Fact]
        public void Report_GetSql_ReturnsTheSavedSqlOrEmpty()
        {
            this.SaveReport("rep", "select name from patient");
            Assert.Equal("select name from patient", this.Manager.Report_GetSql("rep"));
            // An unknown name gives the empty string, not null.
            Assert.Equal(string.Empty, this.Manager.Report_GetSql("none"));
        }

        [Fact]
        public void Report_Delete_SetsDelFlagAndDropsItFromTheList()
        {
            this.SaveReport("rep", "select 1");
            this.Manager.Report_Delete("rep");
            Assert.Empty(this.Manager.Report_GetAll());
            // Deletion is soft: the row is still there with del_flag 1; it just drops out of
            // Report_GetAll.
            Assert.Equal(1, Convert.ToInt32(Exec("select del_flag from SYS_REPORT where rep_name = 'rep'")));
        }

        [Fact]
        public void ReportSer_GetAll_PutsDefaultFirstThenSeriesBySortOrder()
        {
            // 默认 was never inserted but must come first. The inserted series follow by ascending
            // sort_order (住院 1, 门诊 2), not by insert order.
            Exec("insert into SYS_REPORT_SERIES (ser_name, sort_order, ser_enabled) values ('门诊', 2, 1), ('住院', 1, 1)");
            Assert.Equal(new[] { "默认", "住院", "门诊" }, this.Manager.ReportSer_GetAll().Select(s => s.ser_name));
        }

        [Fact]
        public void LocalMode_ReachesTheServiceForDefinitions()
        {
            this.Manager.DeployMode = EnumReportDeployMode.Local;
            this.SaveReport("local", "select 2");
            Assert.Equal("local", this.Manager.Report_GetAll().Single().rep_name);
            Assert.Equal("select 2", this.Manager.Report_GetSql("local"));
        }

        [Fact]
        public void LiteMode_ListsRepxFilesWithTheirParameters()
        {
            // In Lite mode a report is a .repx file, and its .par file supplies rep_param.
            // other.sql has no .repx, so it is not listed; otherwise Single would fail. 日报 gives
            // the pinyin code RB.
            this.Manager.DeployMode = EnumReportDeployMode.Lite;
            File.WriteAllText(Path.Combine(this.Dir, "日报.repx"), "<XtraReport />");
            File.WriteAllText(Path.Combine(this.Dir, "日报.par"), "<pars />");
            File.WriteAllText(Path.Combine(this.Dir, "other.sql"), "select 1");
            EntityReport rep = this.Manager.Report_GetAll().Single();
            Assert.Equal("日报", rep.rep_name);
            Assert.Equal("RB", rep.pycode);
            Assert.Equal("<pars />", rep.rep_param);
        }

        [Fact]
        public void LiteMode_SavesReadsAndDeletesReportFiles()
        {
            this.Manager.DeployMode = EnumReportDeployMode.Lite;
            File.WriteAllText(Path.Combine(this.Dir, "rep.repx"), "<XtraReport />");
            File.WriteAllText(Path.Combine(this.Dir, "rep.par"), "<pars />");
            // Saving in Lite mode writes the SQL to <name>.sql. Deleting removes every file of the
            // report (.repx, .par and .sql), so Dir ends up empty and the SQL then reads as empty.
            this.SaveReport("rep", "select name from patient");
            Assert.Equal("select name from patient", File.ReadAllText(Path.Combine(this.Dir, "rep.sql")));
            Assert.Equal("select name from patient", this.Manager.Report_GetSql("rep"));

            this.Manager.Report_Delete("rep");
            Assert.Empty(Directory.GetFiles(this.Dir));
            Assert.Equal(string.Empty, this.Manager.Report_GetSql("rep"));
        }

        [Fact]
        public void LiteMode_ReadsSeriesFromTheSeriesFile()
        {
            this.Manager.DeployMode = EnumReportDeployMode.Lite;
            // The blank line is dropped. 默认 is listed once, at the front, although the file has it
            // third; the other series keep file order.
            File.WriteAllLines(Path.Combine(this.Dir, "REPORT_SERIES.txt"), new[] { "门诊", "", "默认", "住院" });
            Assert.Equal(new[] { "默认", "门诊", "住院" }, this.Manager.ReportSer_GetAll().Select(s => s.ser_name));
        }

        [Fact]
        public void GetReportTemplateVersionType_OffersSingleAndMultiple()
        {
            Assert.Equal(new[] { "单版本:Single", "多版本:Multiple" }, ReportNameValueItem.GetReportTemplateVersionType().Select(i => i.Name + ":" + i.Value));
        }
    }
}
