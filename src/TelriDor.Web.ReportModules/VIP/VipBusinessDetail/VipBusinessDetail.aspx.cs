/*
 * Sets up the member business detail report. Initialize puts today's date in both the page context
 * and pageParams, builds the data provider from those params, and publishes the edition and
 * permission flags the page reads. GetLoadUrl is an Ajax entry point for opening bills.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.VIP.VipBusinessDetail
{
    public class VipBusinessDetail : ReportBaseController<VipBusinessDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Today is the default range for both ends.
            string Date = System.DateTime.Now.ToString("yyyy-MM-dd");
            Context["startdate"] = Date;
            Context["enddate"] = Date;
            // pageParams gets the same dates before the provider is built, so the first query uses
            // today's range.
            pageParams.StartDate = Date;
            pageParams.EndDate = Date;

            Context["DataSource"] = new VipBusinessDetailDataProvider(pageParams);

            // The store-type filter is shown only on the S9 edition.
            Context["IsVisibleSType"] = VersionInfo.IsS9Version();

            // Export and print follow the member detail permissions.
            Context["isExport"] = LimitSetting.LIMIT_NVIP_VIPDETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_NVIP_VIPDETAIL_PRINT;

        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_QP_NVIP_VIPDETAILQUERY",
                PageTitle = "会员业务明细查询"
            };
        }

        /// <summary>
        /// Passes the bill type unchanged to the shared selector service.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
