/*
 * Report controller for the other-in-stock bill query. Initialize puts into the page context a
 * data provider built over the current page parameters, along with the print, export, dual-unit
 * and brand display settings. GetPageInfo supplies the page ID and title.
 */
using JalviTec.ORM;
using JalviTec;
using Galbenia.Web.Script;
using Galbenia.Web;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Stocks.OtherInOut.OtherInStock.OtherInStockTree
{
    /// <summary>
    /// 其他入库单查询
    /// </summary>
    [NeedLogin]
    public class SearchOtherInBillTree : ReportBaseController<OtherInBillPageParam>
    {
        /// <summary>
        /// 初始化数据集
        /// </summary>
        public override void Initialize()
        {
            // The base runs first, so the entries set below replace any same-named ones it may
            // have set.
            base.Initialize();
            base.Context["DataSource"] = new OtherInBillTreeDataProvider(pageParams);
            // The print and export flags are read from LimitSetting.
            base.Context["allowPrint"] = LimitSetting.LIMIT_OTHERIN_SEARCH_PRINT;
            base.Context["allowExport"] = LimitSetting.LIMIT_OTHERIN_SEARCH_EXPORT;
            Context["doubleunit"] = UserConfigSetting.DoubleUnit;
            Context["IsShowBrand"] = UserConfigSetting.UserPtypeBrand;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_OTHERINBILLL_VCHTYPE_QUERY",
                PageTitle = "其他入库查询报表"
            };
        }
    }
}
