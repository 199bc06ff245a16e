/*
 * Read-only contract returning all stored template series.
 */
using System.Collections.Generic;
using EVDANO.Reports;

namespace EVDANO.Reports.DAO
{
    internal interface IDAOTemplateSeries
    {
        List<EntityReportSeries> ReadAll();
    }
}
