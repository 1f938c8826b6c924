/*
 * Sets up the member card type change report. Initialize puts today's date in both the page
 * context and pageParams, then builds the data provider from pageParams and sets the export and
 * print flags. GetPageInfo returns the fixed page ID and title.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.VIP.VipCardTypeChangeQuery
{
    public class VipCardTypeChangeQuery : ReportBaseController<VipCardTypeChangeQueryPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

          

            // Both range ends default to today.
            string datenow = System.DateTime.Now.ToString("yyyy-MM-dd");
            Context["startdate"] = datenow;
            Context["enddate"] = datenow;

            pageParams.StartDate = datenow;
            pageParams.EndDate = datenow;

            // Created after the dates are set, so the provider receives pageParams with today's
            // range already filled.
            Context["DataSource"] = new VipCardTypeChangeQueryDataProvider(pageParams);

            // Export and print buttons follow the user's card-type-change permissions.
            Context["isExport"] = LimitSetting.LIMIT_NIVP_CHANGE_TYPE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_NIVP_CHANGE_TYPE_PRINT;

            
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_QP_NIVP_CHANGE_TYPE",
                PageTitle = "会员卡类型变更查询"
            };
        }



    }
}
