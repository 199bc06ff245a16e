/*
 * Stores and reads report templates through the template data map, where a template is identified
 * by report name, series name and version.
 */
using System.Collections.Generic;
using EVDANO.Reports;
using EVDANO.Reports.DAO;
using EVDANO.Common.Cache;
using EVDANO.Common;

namespace EVDANO.Reports.Implement
{
    internal class BIZReportTemplate
    {
        public void Save(EntityRepTemplate template)
        {
            IDAOReportTemplate dao = ReportDAOCreator.CreateDataMap<IDAOReportTemplate>();
            // A row matching all three of report name, series name and version is updated;
            // otherwise a new row is inserted.
            if (dao.Exist(template.rep_name, template.tmp_sername, template.tmp_verison))
                dao.Update(template);
            else
                dao.Create(template);
            // The server template cache is cleared after every save, whether it was an insert or
            // an update.
            CacheServerRepTemplate.Current.Clear();
        }

        public List<EntityRepTemplate> Get(string rep_name)
        {
            return ReportDAOCreator.CreateDataMap<IDAOReportTemplate>().Read(rep_name);
        }

        public List<EntityRepTemplate> GetAll()
        {
            return ReportDAOCreator.CreateDataMap<IDAOReportTemplate>().ReadAll();
        }
    }
}
