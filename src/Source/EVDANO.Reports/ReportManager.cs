/*
 * Manages report templates and builds finished reports. Each data call goes to a data access
 * object that the deploy mode selects and that is created anew for that call. Template files live
 * in LocalReportDir under names from GenerateReportFileName; they can be uploaded from there,
 * downloaded into it, imported and exported. BuildPreparedReport looks up the main report and its
 * related reports, loads a controller for each, fills their data sources, registers the related
 * reports as subreports and builds the main controller.
 */
namespace EVDANO.Reports
{
    using EVDANO.Common;
    using EVDANO.Common.RMI;
    using EVDANO.DAC;
    using EVDANO.Reports.Implement;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Drawing.Printing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;

    public class ReportManager
    {
        /// <summary>
        /// Shared by all instances; DownloadAllReport replaces it, and GetReportController reads it
        /// when told to use cached templates.
        /// </summary>
        public static List<EntityRepTemplate> ListRepTemoList = new List<EntityRepTemplate>();

        /// <summary>
        /// Settings are copied from ReportConfig once, but the properties can be changed
        /// afterwards, and GetDAC reads DeployMode on each call.
        /// </summary>
        public ReportManager()
        {
            LocalReportDir = ReportConfig.LocalReportDir;
            ReportConnectionString = ReportConfig.ReportConnectionString;
            ReportConnectionDriver = ReportConfig.ReportConnectionDriver;
            ReportConnectionDialect = ReportConfig.ReportConnectionDialect;
            DeployMode = ReportConfig.DeployMode;
        }

        /// <summary>
        /// Each of these data methods creates a new data access object for that single call.
        /// </summary>
        public List<EntityReport> Report_GetAll()
        {
            return GetDAC().Report_GetAll();
        }

        public string Report_GetSql(string rep_name)
        {
            return GetDAC().Report_GetSql(rep_name);
        }

        public void Report_Delete(string rep_name)
        {
            GetDAC().Report_Delete(rep_name);
        }

        public void Report_Save(EntityReport rep)
        {
            GetDAC().Report_Save(rep);
        }

        public List<EntityReportSeries> ReportSer_GetAll()
        {
            return GetDAC().ReportSer_GetAll();
        }

        /// <summary>
        /// Returns an empty string on success, or a message naming the missing file. The file name
        /// ignores repSerName, so Sales with version 2 looks for Sales#2.repx.
        /// </summary>
        public string UploadReport(string rep_name, string repSerName, int version)
        {
            string message = string.Empty;
            string fileName = GenerateReportFileName(rep_name, repSerName, version, EnumReportSystem.XtraReport);
            string filePath = Path.Combine(LocalReportDir, fileName);
            if (!File.Exists(filePath))
            {
                message = "找不到报表文件：" + fileName;
            }
            else
            {
                EntityRepTemplate template = new EntityRepTemplate();
                template.tmp_template = File.ReadAllBytes(filePath);
                template.rep_name = rep_name;
                template.tmp_repsystem = EnumReportSystem.XtraReport.ToString();
                template.tmp_sername = repSerName;
                template.tmp_verison = version;
                GetDAC().Template_Upload(template);
            }
            return message;
        }

        /// <summary>
        /// Writes every template returned for the name, each under its own versioned file name.
        /// </summary>
        public void DownloadReport(string rep_name)
        {
            List<EntityRepTemplate> list = GetDAC().Template_Get(rep_name);
            _download(list);
        }

        public void DownloadAllReport()
        {
            List<EntityRepTemplate> list = GetDAC().Template_GetAll();
            // The full list also becomes the in-memory cache that GetReportController uses.
            ListRepTemoList = list;
            _download(list);
        }

        /// <summary>
        /// Ensures the folder exists, then writes each template's bytes over any file of the same
        /// name.
        /// </summary>
        private void _download(List<EntityRepTemplate> list)
        {
            if (!Directory.Exists(LocalReportDir))
            {
                Directory.CreateDirectory(LocalReportDir);
            }

            List<string> excluded = new List<string>();
            // NotAutoUpdateReport lists, separated by commas, the report names whose local files
            // are left alone; names are not trimmed, so spaces around the commas become part of a
            // name.
            string setting = ConfigurationSettings.AppSettings["NotAutoUpdateReport"];
            if (!string.IsNullOrEmpty(setting))
            {
                string[] names = setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (names.Length != 0)
                {
                    excluded.AddRange(names);
                }
            }

            foreach (EntityRepTemplate template in list)
            {
                // Templates without content are skipped as well.
                if (template.tmp_template != null && !excluded.Contains(template.rep_name))
                {
                    // Enum.Parse throws on an unknown report system name, which stops the
                    // remaining downloads.
                    EnumReportSystem repSystem = (EnumReportSystem)Enum.Parse(typeof(EnumReportSystem), template.tmp_repsystem);
                    string fileName = GenerateReportFileName(template.rep_name, template.tmp_sername, template.tmp_verison, repSystem);
                    File.WriteAllBytes(Path.Combine(LocalReportDir, fileName), template.tmp_template);
                }
            }
        }

        /// <summary>
        /// Page settings set on the manager are copied to the factory on every call.
        /// </summary>
        public ReportController GetReportController(string rep_name, string ser_name, bool forceUseCacheRepTemp)
        {
            XReportControllerFactory factory = new XReportControllerFactory();
            factory.Landscape = Landscape;
            factory.PaperKind = PaperKind;
            factory.MarginLeft = MarginLeft;
            factory.MarginTop = MarginTop;
            factory.MarginRight = MarginRight;
            factory.MarginBottom = MarginBottom;
            factory.PageHeight = PageHeight;
            factory.PageWidth = PageWidth;

            int version = 0;
            string fileName = GenerateReportFileName(rep_name, ser_name, version, EnumReportSystem.XtraReport);
            // Version 0 is the file without a number. Example: Sales#3.repx and Sales#12.repx give
            // the suffixes 3 and 12, so Sales#12.repx is chosen; if no suffix parses, the name
            // stays Sales.repx.
            if (!File.Exists(Path.Combine(LocalReportDir, fileName)) && Directory.Exists(LocalReportDir))
            {
                //没有0版本的模板时，使用下载的最高版本
                foreach (string file in Directory.GetFiles(LocalReportDir, rep_name + "#*.repx"))
                {
                    int fileVersion;
                    // The suffix after rep_name and the # sign must parse as an integer, so other
                    // files matching the pattern are ignored.
                    if (int.TryParse(Path.GetFileNameWithoutExtension(file).Substring(rep_name.Length + 1), out fileVersion) && fileVersion > version)
                    {
                        version = fileVersion;
                    }
                }
                fileName = GenerateReportFileName(rep_name, ser_name, version, EnumReportSystem.XtraReport);
            }

            // In cache mode, a filled in-memory list is searched by report name first, with the
            // local file as the fallback; an empty list sends the request to the server template
            // cache instead.
            if (forceUseCacheRepTemp)
            {
                EntityRepTemplate template = null;
                if (ListRepTemoList != null && ListRepTemoList.Count > 0)
                {
                    // The first entry with this name is used, whatever its version.
                    template = ListRepTemoList.Find(t => t.rep_name == rep_name);
                    if (template != null)
                    {
                        return factory.Load(template.tmp_template);
                    }

                    string cachePath = Path.Combine(LocalReportDir, fileName);
                    if (!File.Exists(cachePath))
                    {
                        throw new FileNotFoundException("未找到报表文件：" + fileName);
                    }
                    return factory.Load(cachePath, null);
                }

                template = CacheServerRepTemplate.Current.GetLatestRep(rep_name);
                if (template == null)
                {
                    throw new FileNotFoundException("未找到报表文件：" + rep_name);
                }
                return factory.Load(template.tmp_template);
            }

            // Without cache mode only the local file is used.
            string filePath = Path.Combine(LocalReportDir, fileName);
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("未找到报表文件：" + fileName);
            }
            return factory.Load(filePath, null);
        }

        public ReportController GetReportController(string rep_name, string ser_name)
        {
            return GetReportController(rep_name, ser_name, false);
        }

        public DataTable GetReportDataSource(string rep_name, List<ReportSqlParameter> pars)
        {
            return GetDAC().GetReportDataSource(rep_name, pars);
        }

        public object GetReportMutDataSource(string rep_name, List<ReportSqlParameter> pars)
        {
            return GetDAC().GetReportMutDataSource(rep_name, pars);
        }

        /// <summary>
        /// Reads a local XML snapshot named after the report with _data.xml appended; a missing
        /// file yields an empty DataSet.
        /// </summary>
        public DataSet GetOffLineDataSource(string rep_name)
        {
            DataSet ds;
            string dataPath = Path.Combine(LocalReportDir, rep_name + "_data.xml");
            if (File.Exists(dataPath))
            {
                ds = new DataSet();
                ds.ReadXml(dataPath);
            }
            else
            {
                ds = new DataSet();
            }
            return ds;
        }

        /// <summary>
        /// Raised with the data of the main report and of each direct subreport before that data is
        /// assigned, so subscribers can inspect it.
        /// </summary>
        public event HandleReportDataEventHandler HandleReportDataEvent;

        /// <summary>
        /// Throws when the name has no report entries; the entry whose name equals rep_name is the
        /// main report.
        /// </summary>
        public PreparedReport BuildPreparedReport(string rep_name, string ser_name, List<ReportSqlParameter> pars, bool forceUseCacheRepTemp)
        {
            List<EntityReport> reports = GetDAC().Report_GetWithSubReport(rep_name);
            if (reports.Count == 0)
            {
                throw new Exception(string.Format("未找到报表名称为{0}的报表信息", rep_name));
            }

            EntityReport mainRep = reports.Find(r => r.rep_name == rep_name);
            ReportController mainCtrl = GetReportController(mainRep.rep_name, ser_name, forceUseCacheRepTemp);

            // GetRepDataSourceEvent may supply the data; when it has no subscribers or returns
            // null, the data access object is asked, with pars.
            if (GetRepDataSourceEvent == null)
            {
                object data = GetReportMutDataSource(mainRep.rep_name, pars);
                if (HandleReportDataEvent != null)
                {
                    HandleReportDataEvent(data);
                }
                mainCtrl.DataSource = data;
            }
            else
            {
                object data = GetRepDataSourceEvent(mainRep.rep_name) ?? GetReportMutDataSource(mainRep.rep_name, pars);
                if (HandleReportDataEvent != null)
                {
                    HandleReportDataEvent(data);
                }
                mainCtrl.DataSource = data;
            }

            // Every other entry becomes a subreport keyed by its name, without a relation.
            // Example: entries Main, Detail and Detail_1 give Main the subreports Detail and
            // Detail_1, and Detail also gets Detail_1.
            for (int i = 0; i < reports.Count; i++)
            {
                if (reports[i].rep_name == rep_name)
                {
                    continue;
                }

                // A failure on one subreport is swallowed, so the other subreports and the main
                // report still build.
                try
                {
                    ReportController subCtrl = GetReportController(reports[i].rep_name, ser_name, forceUseCacheRepTemp);
                    if (subCtrl != null)
                    {
                        if (GetRepDataSourceEvent == null)
                        {
                            object data = GetReportMutDataSource(reports[i].rep_name, pars);
                            if (HandleReportDataEvent != null)
                            {
                                HandleReportDataEvent(data);
                            }
                            subCtrl.DataSource = data;
                        }
                        else
                        {
                            object data = GetRepDataSourceEvent(reports[i].rep_name) ?? GetReportMutDataSource(reports[i].rep_name, pars);
                            if (HandleReportDataEvent != null)
                            {
                                HandleReportDataEvent(data);
                            }
                            subCtrl.DataSource = data;
                        }
                        mainCtrl.AddSubReport(reports[i].rep_name, subCtrl, null);
                        AddLoopSubReport(reports[i].rep_name, subCtrl, reports, pars, ser_name, forceUseCacheRepTemp);
                    }
                }
                catch (Exception)
                {
                }
            }

            // The prepared report keeps its controller.
            PreparedReport prepared = mainCtrl.BuildReport();
            if (prepared != null)
            {
                prepared.ReportController = mainCtrl;
            }
            return prepared;
        }

        /// <summary>
        /// Attaches every entry whose name starts with the subreport name and an underscore to that
        /// subreport's controller. These nested reports get their data the same way but do not
        /// raise HandleReportDataEvent, and a failure on one is swallowed.
        /// </summary>
        private void AddLoopSubReport(string subrep_name, ReportController subCtrl, List<EntityReport> allRepInfo, List<ReportSqlParameter> pars, string ser_name, bool forceUseCacheRepTemp)
        {
            List<EntityReport> loopReports = new List<EntityReport>();
            foreach (EntityReport rep in allRepInfo)
            {
                if (rep.rep_name.StartsWith(subrep_name + "_"))
                {
                    loopReports.Add(rep);
                }
            }

            for (int i = 0; i < loopReports.Count; i++)
            {
                try
                {
                    ReportController loopCtrl = GetReportController(loopReports[i].rep_name, ser_name, forceUseCacheRepTemp);
                    if (loopCtrl != null)
                    {
                        if (GetRepDataSourceEvent == null)
                        {
                            loopCtrl.DataSource = GetReportMutDataSource(loopReports[i].rep_name, pars);
                        }
                        else
                        {
                            object data = GetRepDataSourceEvent(loopReports[i].rep_name);
                            if (data == null)
                            {
                                loopCtrl.DataSource = GetReportMutDataSource(loopReports[i].rep_name, pars);
                            }
                            else
                            {
                                loopCtrl.DataSource = data;
                            }
                        }
                        subCtrl.AddSubReport(loopReports[i].rep_name, loopCtrl, null);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public PreparedReport BuildPreparedReport(string rep_name, string ser_name, List<ReportSqlParameter> pars)
        {
            return BuildPreparedReport(rep_name, ser_name, pars, false);
        }

        /// <summary>
        /// Subscribers can supply data for each report name; a null result falls back to the data
        /// access object, and with several handlers the last handler's return value is used.
        /// </summary>
        public event GetRepDataSourceEventHandler GetRepDataSourceEvent;

        /// <summary>
        /// In this offline variant the first entry is taken as the main report and data comes from
        /// local XML snapshots. Cache mode and the data events are not used, and no nested
        /// subreports are attached.
        /// </summary>
        public PreparedReport BuildOffLinePreparedReport(string rep_name, string ser_name)
        {
            List<EntityReport> reports = GetDAC().Report_GetWithSubReport(rep_name);
            if (reports.Count == 0)
            {
                throw new Exception(string.Format("未找到报表名称为{0}的报表信息", rep_name));
            }

            EntityReport mainRep = reports[0];
            ReportController mainCtrl = GetReportController(mainRep.rep_name, ser_name);
            mainCtrl.DataSource = GetOffLineDataSource(mainRep.rep_name);

            for (int i = 1; i < reports.Count; i++)
            {
                try
                {
                    ReportController subCtrl = GetReportController(reports[i].rep_name, ser_name);
                    if (subCtrl != null)
                    {
                        subCtrl.DataSource = GetOffLineDataSource(reports[i].rep_name);
                        mainCtrl.AddSubReport(reports[i].rep_name, subCtrl, null);
                    }
                }
                catch (Exception)
                {
                }
            }
            return mainCtrl.BuildReport();
        }

        /// <summary>
        /// Copies a template file into the local folder as the version 0 file, overwriting any
        /// existing copy.
        /// </summary>
        public void Import(string rep_name, string ser_name, string sourceFilePath)
        {
            string destPath = Path.Combine(LocalReportDir, GenerateReportFileName(rep_name, ser_name, 0, EnumReportSystem.XtraReport));
            FileInfo destFile = new FileInfo(destPath);
            if (!File.Exists(sourceFilePath))
            {
                throw new FileNotFoundException(sourceFilePath);
            }
            // A read-only destination would make the overwriting copy fail, so its attributes are
            // reset first.
            if (destFile.Exists && (destFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                destFile.Attributes = FileAttributes.Archive;
            }
            File.Copy(sourceFilePath, destPath, true);
        }

        /// <summary>
        /// Only version 0 files are exported. For each report found, the template is copied and the
        /// SQL text is written as UTF-8, plus the parameter text when present. Reports without a
        /// local file are listed in the returned text, which is empty when all were found.
        /// </summary>
        public string Export(List<EntityReport> list, string ser_name, string destPath)
        {
            int version = 0;
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }
            GetDAC().ReportSer_GetAll();

            StringBuilder errors = new StringBuilder();
            foreach (EntityReport rep in list)
            {
                string fileName = GenerateReportFileName(rep.rep_name, ser_name, version, EnumReportSystem.XtraReport);
                string sourceFile = Path.Combine(LocalReportDir, fileName);
                if (File.Exists(sourceFile))
                {
                    string destFile = Path.Combine(destPath, fileName);
                    string sqlFile = Path.Combine(destPath, rep.rep_name + ".sql");
                    string parFile = Path.Combine(destPath, rep.rep_name + ".par");
                    // Copying a file onto itself would fail, so the copy is skipped when both
                    // paths match ignoring case.
                    if (sourceFile.ToLower() != destFile.ToLower())
                    {
                        File.Copy(sourceFile, destFile, true);
                    }
                    if (!string.IsNullOrEmpty(rep.rep_param))
                    {
                        File.WriteAllText(parFile, rep.rep_param, Encoding.UTF8);
                    }
                    string sql = Report_GetSql(rep.rep_name);
                    File.WriteAllText(sqlFile, sql, Encoding.UTF8);
                }
                else
                {
                    errors.AppendLine("未找到报表文件：" + fileName);
                }
            }
            return errors.ToString();
        }

        /// <summary>
        /// Example: Sales with version 0 gives Sales.repx, and Sales with version 4 and FastReport
        /// gives Sales#4.fr; repSerName is not used.
        /// </summary>
        public string GenerateReportFileName(string repName, string repSerName, int version, EnumReportSystem repSystem)
        {
            string extension = string.Empty;
            if (repSystem == EnumReportSystem.XtraReport)
            {
                extension = "repx";
            }
            else if (repSystem == EnumReportSystem.FastReport)
            {
                extension = "fr";
            }
            else
            {
                throw new NotSupportedException(repSystem.ToString());
            }
            string versionPart = version == 0 ? string.Empty : "#" + version.ToString();
            return repName + versionPart + "." + extension;
        }

        /// <summary>
        /// Lite mode also passes the local folder; Remote mode yields a service object only in
        /// DllMode, and any other case returns null.
        /// </summary>
        private IReportManagerDAC GetDAC()
        {
            if (DeployMode == EnumReportDeployMode.Lite)
            {
                return new LiteReportDataAccess(LocalReportDir, ReportConnectionString, ReportConnectionDriver, ReportConnectionDialect);
            }
            if (DeployMode == EnumReportDeployMode.Local)
            {
                return new LocalReportDataAccess(ReportConnectionString, ReportConnectionDriver, ReportConnectionDialect);
            }
            if (DeployMode == EnumReportDeployMode.Remote)
            {
                IReportService service = null;
                if (RMIManager.ProxyMode == "DllMode")
                {
                    service = new svcReportService();
                }
                return service;
            }
            return null;
        }

        public EnumReportDeployMode DeployMode { get; set; }

        public string LocalReportDir { get; set; }

        public string ReportConnectionString { get; set; }

        public EnumDbDriver ReportConnectionDriver { get; set; }

        public EnumDialect ReportConnectionDialect { get; set; }

        /// <summary>
        /// GetReportController copies these page settings to the controller factory.
        /// </summary>
        public Nullable<Boolean> Landscape { get; set; }
        public Nullable<PaperKind> PaperKind { get; set; }
        public Int32 MarginTop { get; set; }
        public Int32 MarginLeft { get; set; }
        public Int32 PageWidth { get; set; }
        public Int32 PageHeight { get; set; }
        public Int32 MarginRight { get; set; }
        public Int32 MarginBottom { get; set; }

        /// <summary>
        /// Receives a report's data object before it is assigned.
        /// </summary>
        public delegate void HandleReportDataEventHandler(object repData);

        /// <summary>
        /// Returns data for a report name, or null to let the data access object supply it.
        /// </summary>
        public delegate object GetRepDataSourceEventHandler(string rep_name);
    }
}
