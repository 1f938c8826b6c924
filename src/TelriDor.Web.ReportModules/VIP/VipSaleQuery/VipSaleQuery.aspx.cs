/*
 * Report page controller for VIP sales statistics. Initialize writes today's date as yyyy-MM-dd
 * into both Context and pageParams before building the data provider, so the report starts with a
 * one-day range. It then sets context flags for showing the S type and for export and print
 * rights. GetLoadUrl lets client script look up a bill's load URL.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;


namespace TelriDor.Web.ReportModules.VIP.VipSaleQuery
{
    public class VipSaleQuery : ReportBaseController<VipSaleQueryPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            string Date = System.DateTime.Now.ToString("yyyy-MM-dd");
            Context["startdate"] = Date;
            Context["enddate"] = Date;
            // These are set before the provider is constructed, because the provider receives this
            // pageParams object.
            pageParams.StartDate = Date;
            pageParams.EndDate = Date;

            Context["DataSource"] = new VipSaleQueryDataProvider(pageParams);

            // True only for the version that VersionInfo.IsS9Version reports.
            Context["IsVisibleSType"] = VersionInfo.IsS9Version();

            Context["isExport"] = LimitSetting.LIMIT_NVIP_SALEINFO_SUM_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_NVIP_SALEINFO_SUM_PRINT;
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_NVIP_SALEINFO_SUM",
                PageTitle = "会员销售统计"
            };
        }

        /// <summary>
        /// Exposed to client script, this passes the bill type straight to
        /// SelectorUtilsService.GetLoadUrl.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
