/*
 * Database kinds a report DAO can declare through DBVersion.
 */
using EVDANO.DAC;

namespace EVDANO.Reports.DAO
{
    internal enum ReportDBVersion
    {
        SqlServer,
        Oracle
    }
}
