/*
 * Sets up the transfer-distribution line report page. Initialize places in Context the provider
 * built from pageParams, along with the print and export permission flags. These flags are shared
 * with the detail page. GetPageInfo supplies only the page title.
 */
#region

using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;

using TelriDor;
using AutoMapper;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryLine
{
    /*
     * 调拨分布  线性表  页面处理类
     * */
    public class AllotDistQueryLine : ReportBaseController<AllotDistQueryLinePageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["AllotDistQueryLineDataSource"] = new AllotDistQueryLineDataProvider(pageParams);
            Context["allowPrint"] = LimitSetting.LIMIT_ALLOT_DISTRIBUTION_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_ALLOT_DISTRIBUTION_EXPORT;

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "调拨分布线性表",

            };
        }

    }
}
