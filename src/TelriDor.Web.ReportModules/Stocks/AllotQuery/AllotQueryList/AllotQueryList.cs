/*
 * Sets up the tree-style allot query report page. Initialize puts the user's store ID into the
 * page parameters and builds the data provider from those parameters. It also publishes the print
 * and export permissions and the unit and in-transit settings into the view context. GetPageInfo
 * supplies the page ID and title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryList
{
    /// <summary>
    /// 调拨单查询列表（树形列表）
    /// </summary>
    public class AllotQueryList : ReportBaseController<AllotQueryListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // SID is assigned before the provider is constructed on the next line, so the
            // parameters handed to it already carry the store ID.
            this.pageParams.SID = UserInfoSetting.SID;
            this.Context["AllotQueryListDataSource"] = new AllotQueryListDataProvider(this.pageParams);
            this.Context["allowPrint"] = LimitSetting.LIMIT_PTYPE_ALLOT_PRINT;
            this.Context["allowExport"] = LimitSetting.LIMIT_PTYPE_ALLOT_EXPORT;
            this.Context["doubleunit"] = UserConfigSetting.DoubleUnit;
            var IsUseAllotOnPassage = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            this.Context["IsUseAllotOnPassage"] = IsUseAllotOnPassage;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_ALLOT_QUERY",
                PageTitle = "商品调拨查询树形表"
            };
        }
    }
}
