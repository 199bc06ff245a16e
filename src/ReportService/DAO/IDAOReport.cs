/*
 * Data map contract for report definitions keyed by rep_name. BIZReport uses it to create, update,
 * delete, check existence, and read one report, its SQL, all reports or those matching a prefix.
 */
using System.Collections.Generic;

namespace EVDANO.Reports.DAO
{
    internal interface IDAOReport
    {
        void Create(EntityReport obj);
        EntityReport Read(string rep_name);
        string ReadSql(string rep_name);
        List<EntityReport> ReadByPrefix(string rep_name);
        List<EntityReport> ReadAll();
        void Delete(string rep_name);
        void Update(EntityReport obj);
        bool ExistReportCode(string rep_name);

    }
}
