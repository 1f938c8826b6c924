/*
 * Prepares the VipAddMoneyQuery report page. Initialize sets both dates to today's date in Context
 * and in pageParams. It then builds a VipAddMoneyQueryDataProvider from those parameters and
 * stores it alongside a version flag and the export and print settings. GetLoadUrl is an Ajax
 * method that forwards a bill type to SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using System;

namespace TelriDor.Web.ReportModules.VIP.VipAddMoneyQuery
{
    /// <summary>
    /// 会员充值查询
    /// </summary>
    public class VipAddMoneyQuery : ReportBaseController<VipAddMoneyQueryPageParams>
    {

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var nowdate = DateTime.Now.ToString("yyyy-MM-dd");
            this.Context["startdate"] = nowdate;
            this.Context["enddate"] = nowdate;
            // These assignments come before the provider is built, so it gets today as both dates,
            // whatever dates arrived with the request.
            this.pageParams.StartDate = nowdate;
            this.pageParams.EndDate = nowdate;
            this.Context["DataSource"] = new VipAddMoneyQueryDataProvider(pageParams);
            this.Context["IsVisibleSType"] = VersionInfo.IsS9Version();
            this.Context["isExport"] = LimitSetting.LIMIT_VIPCZ_SEARCH_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_VIPCZ_SEARCH_PRINT;
        }

        /// <summary>
        /// 获取页面标题
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_QP_VIPCZ_SEARCH",
                PageTitle = "会员充值查询"
            };
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
