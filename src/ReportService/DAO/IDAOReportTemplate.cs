/*
 * Data map contract for report templates. Existence is tested by report name, series name and
 * version together, while Read returns all templates of one report.
 */
using System.Collections.Generic;
using EVDANO.Reports;

namespace EVDANO.Reports.DAO
{
    internal interface IDAOReportTemplate
    {
        void Create(EntityRepTemplate template);

        List<EntityRepTemplate> Read(string rep_name);

        List<EntityRepTemplate> ReadAll();

        void Delete(EntityRepTemplate template);

        void Update(EntityRepTemplate template);

        bool Exist(string rep_name, string ser_name, int version);
    }
}
