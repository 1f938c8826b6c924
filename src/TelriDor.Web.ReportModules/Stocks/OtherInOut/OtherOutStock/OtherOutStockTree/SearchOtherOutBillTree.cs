/*
 * Report controller for the other-out-stock bill query. Initialize puts into the page context a
 * data provider built over the current page parameters, along with the print, export, dual-unit
 * and brand display settings. GetPageInfo supplies the page ID and the page title.
 */
using JalviTec.ORM;
using JalviTec;
using Galbenia.Web.Script;
using Galbenia.Web;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.ReportModules.Stocks.OtherInOut.OtherOutStock.OtherOutStockTree;

namespace TelriDor.Web.ReportModules.Stocks.OtherInOut.OtherOutStock.OtherOutStockTree
{
    /// <summary>
    /// 其他出库单查询
    /// </summary>
    public class SearchOtherOutBillTree : ReportBaseController<OtherOutBillTreePageParam>
    {
        /// <summary>
        /// 初始化数据集
        /// </summary>
        public override void Initialize()
        {
            // The base runs first, so the entries set below replace any same-named ones it may
            // have set.
            base.Initialize();
            base.Context["DataSource"] = new OtherOutBillTreeDataProvider(pageParams);
            // The print and export flags are read from LimitSetting under their other-out names.
            base.Context["allowPrint"] = LimitSetting.LIMIT_OTHEROUT_SEARCH_PRINT;
            base.Context["allowExport"] = LimitSetting.LIMIT_OTHEROUT_SEARCH_EXPORT;
            Context["doubleunit"] = UserConfigSetting.DoubleUnit;
            Context["IsShowBrand"] = UserConfigSetting.UserPtypeBrand;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_OTHEROUTBILLL_VCHTYPE_QUERY",
                PageTitle = "其他出库查询报表"
            };
        }
    }
}
