/*
 * Keeps one shared cached list of report template rows and finds a template by report name.
 * RetriveAll fills the list from BIZReportTemplate().GetAll(), and GetLatestRep searches the
 * cached entries.
 */
using EVDANO.Common;
using EVDANO.Common.Cache;
using EVDANO.DAC;
using EVDANO.Reports.Implement;
using System.Collections.Generic;

namespace EVDANO.Reports
{
    /// <summary>
    /// 用于存储报表定制的临时表，退出系统的时候需要释放
    /// </summary>
    public class CacheServerRepTemplate : SingleObjectSingletonCache<EntityRepTemplate>
    {
        public static readonly CacheServerRepTemplate Current = new CacheServerRepTemplate();
        private CacheServerRepTemplate() { }
        protected override List<EntityRepTemplate> RetriveAll()
        {
            return new BIZReportTemplate().GetAll();
        }

        public EntityRepTemplate GetLatestRep(string rep_name)
        {
            // Returns the first entry whose rep_name equals the argument, in the order the base
            // cache yields entries, or null when none match. Several rows can share a rep_name,
            // because tmp_sername and tmp_verison are also key columns, and tmp_verison is never
            // compared here.
            foreach (var rep in base.GetAllWithoutClone())
            {
                if( rep.rep_name == rep_name) 
                    return rep;
            }
            return null;
        }
    }
}
