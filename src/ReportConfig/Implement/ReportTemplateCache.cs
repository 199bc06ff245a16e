using System.Collections.Generic;
using EVDANO.Common.Cache;
using EVDANO.Reports;

namespace EVDANO.Reports.Implement
{
    /// <summary>
    /// Single shared cache of report templates. It gets its contents from BIZReportTemplate.GetAll
    /// whenever the base cache asks for all entries.
    /// </summary>
    internal class ReportTemplateCache : SingleObjectSingletonCache<EntityRepTemplate>
    {
        public static readonly ReportTemplateCache Current = new ReportTemplateCache();

        /// <summary>
        /// The private constructor leaves Current as the only instance.
        /// </summary>
        private ReportTemplateCache()
            : base()
        {
        }

        protected override List<EntityRepTemplate> RetriveAll()
        {
            return new BIZReportTemplate().GetAll();
        }
    }
}
