/*
 * Controller for the allot distribution tree report page. Initialize runs the base setup first. It
 * then puts a data provider built from the page parameters into Context for the view, together
 * with the print and export permission settings. GetPageInfo supplies the page ID and title.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Data = System.Data;
using Config = TelriDor.Web.Config;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryList
{
    public class AllotDistQueryList : ReportBaseController<AllotDistQueryListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The second argument, true, is passed straight to the provider's constructor.
            Context["AllotdistQueryListDataSource"] = new AllotDistQueryListDataProvider(this.pageParams, true);

            Context["allowPrint"] = LimitSetting.LIMIT_ALLOT_DISTRIBUTION_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_ALLOT_DISTRIBUTION_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_DIAOBO_FENBU",
                PageTitle = "调拨分布树形表"
            };
        }
    }
}
