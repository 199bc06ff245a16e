/*
 * Saves, deletes and reads report definitions through the report data map. Save decides between
 * update and insert by whether a report with the same name already exists.
 */
using System;
using System.Collections.Generic;
using EVDANO.Reports.DAO;

namespace EVDANO.Reports.Implement
{

    internal class BIZReport
    {

        public void Save(EntityReport rep)
        {
            IDAOReport dao = ReportDAOCreator.CreateDataMap<IDAOReport>();

            // Existence is checked by rep_name, so saving a name that is already stored updates
            // that row.
            if (dao.ExistReportCode(rep.rep_name) == true)
            {
                // A create_time more than 30 years before now, such as an unset value in year 1,
                // is replaced with the current time before the update.
                if(rep.create_time<DateTime.Now.AddYears(-30))
                {
                    rep.create_time = DateTime.Now;
                }
                dao.Update(rep);
            }
            else
                dao.Create(rep);
        }

        public void Delete(string rep_name)
        {            
            ReportDAOCreator.CreateDataMap<IDAOReport>().Delete(rep_name);
        }

        public List<EntityReport> GetAll()
        {
            return ReportDAOCreator.CreateDataMap<IDAOReport>().ReadAll();
        }

        public EntityReport Get(string rep_name)
        {
            return ReportDAOCreator.CreateDataMap<IDAOReport>().Read(rep_name);
        }

        /// <summary>
        /// svcReportService uses this prefix read to list a report together with its sub-reports.
        /// </summary>
        public List<EntityReport> GetByPrefix(string rep_name)
        {
            return ReportDAOCreator.CreateDataMap<IDAOReport>().ReadByPrefix(rep_name);
        }

        public string GetReportSql(string rep_name)
        {            
            return ReportDAOCreator.CreateDataMap<IDAOReport>().ReadSql(rep_name);
        }
    }
}
