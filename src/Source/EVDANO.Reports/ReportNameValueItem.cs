/*
 * Supplies the template version type choices as name-value items.
 */
namespace EVDANO.Reports
{
    using EVDANO.Common;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public static class ReportNameValueItem
    {
        public static List<NameValueItem> GetReportTemplateVersionType()
        {
            // Display text comes first and the enum member name second, with Single listed before
            // Multiple.
            return new List<NameValueItem>()
            {
                new NameValueItem("单版本", EnumReportTempVersionType.Single.ToString()),
                new NameValueItem("多版本", EnumReportTempVersionType.Multiple.ToString())
            };
        }
    }
}
