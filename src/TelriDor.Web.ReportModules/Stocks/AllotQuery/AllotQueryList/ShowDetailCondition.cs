/*
 * Report controller typed on the allot list parameters that adds nothing of its own. Initialize
 * only runs the base setup, and GetPageInfo returns a ReportPageInfo with no properties set.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Data = System.Data;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryList
{
    public class ShowDetailCondition : ReportBaseController<AllotQueryListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
    }
}
