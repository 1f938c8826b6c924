/*
 * Sets up the employee card-issue statistics report. Initialize fills the date range into both the
 * page context and pageParams, then hands pageParams to VipCardNumQueryDataProvider. That provider
 * pages through the Web_VipCardNum procedure and reads the card totals. GetLoadUrl serves bill
 * links to the client.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.VIP.VipCardNumQuery
{
    public class VipCardNumQuery : ReportBaseController<VipCardNumQueryPageParams>
    {

        public override void Initialize()
        {
            base.Initialize();

            // Today as a yyyy-MM-dd string; the provider parses it and sends the next day as
            // @EndDate.
            string datenow = System.DateTime.Now.ToString("yyyy-MM-dd");
            // This report defaults to the first day of the current month through today, not to
            // today alone.
            Context["startdate"] = new System.DateTime(System.DateTime.Now.Year, DateTime.Now.Month, 1).ToString("yyyy-MM-dd");
            Context["enddate"] = datenow;
            // Same first-of-month value as the context, so on the 17th the range runs from the 1st
            // to the 17th.
            pageParams.StartDate = new System.DateTime(System.DateTime.Now.Year, DateTime.Now.Month, 1).ToString("yyyy-MM-dd");
            pageParams.EndDate = datenow;

            Context["DataSource"] = new VipCardNumQueryDataProvider(pageParams);

            Context["IsVisibleSType"] = VersionInfo.IsS9Version();

            // Export and print follow the employee card-issue permissions.
            Context["isExport"] = LimitSetting.LIMIT_EMPLOYEE_DISCARID_SUM_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_EMPLOYEE_DISCARID_SUM_PRINT;
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_EMPLOYEE_DISCARID_SUM",
                PageTitle = "职员发卡统计"
            };
        }

        /// <summary>
        /// Delegates to the shared selector service with the bill type as given.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
