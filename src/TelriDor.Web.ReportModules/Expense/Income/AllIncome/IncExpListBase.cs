/*
 * Sets up the income or expense list report page with a default range from the first of the
 * current month through today. Initialize writes those defaults to Context["obj"], to Context and
 * to pageParams. It overwrites any incoming dates and stypeid with the current month and the
 * user's StypeID, then builds a QueryIncExpListBaseDataProvider from the params. GetPageInfo picks
 * the page id from type.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    public class IncExpListBase : ReportBaseController<QueryIncExpListBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            HashObject data = new HashObject();
            var now = DateTime.Now;
            // Dates are formatted as yyyy-MM-dd. If today is the 17th of a month, the range runs
            // from the 1st to the 17th of that month.
            data["startdate"] = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            data["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");
            data["sid"] = UserInfoSetting.SID;
            data["sfullname"] = UserInfoSetting.SFullName;
            Context["obj"] = data;
            var type = this.pageParams.type.ToString();
            Context["type"] = this.pageParams.type.ToString();
            Context["title"] = type == "income" ? "收入" : "费用支出";
            // When no sid is passed, the display name falls back to the user's own SFullName;
            // otherwise the raw sid value is shown.
            Context["sfullname"] = string.IsNullOrEmpty(this.pageParams.sid) ? UserInfoSetting.SFullName : this.pageParams.sid;
            Context["startdate"] = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");
            Context["IsT9Version"] = VersionInfo.IsS9Version();

            this.pageParams.atypeid = this.pageParams.atypeid == null ? "" : this.pageParams.atypeid;
            // Incoming startdate, enddate and stypeid are replaced, so the first query always
            // covers the current month to date for the user's own stype. Only atypeid, btypeid and
            // etypeid keep the caller's values, with null turned into an empty string.
            this.pageParams.startdate = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            this.pageParams.enddate = DateTime.Now.ToString("yyyy-MM-dd");
            this.pageParams.btypeid = this.pageParams.btypeid == null ? "" : this.pageParams.btypeid;
            this.pageParams.etypeid = this.pageParams.etypeid == null ? "" : this.pageParams.etypeid;
            this.pageParams.stypeid = UserInfoSetting.StypeID;

            Context["DataSource"] = new QueryIncExpListBaseDataProvider(this.pageParams);

            Context["btypename"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";

            Context["LIMIT_PRINT"] = type == "income" ? LimitSetting.LIMIT_INCOME_PRINT : LimitSetting.LIMIT_EXPENSE_SEARCH_PRINT;
            Context["LIMIT_EXPORT"] = type == "income" ? LimitSetting.LIMIT_INCOME_EXPORT : LimitSetting.LIMIT_EXPENSE_SEARCH_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            var type = this.pageParams.type.ToString();
            var title = type == "income" ? "收入" : "费用支出";

            ReportPageInfo r;
            // The page id is LIMIT_INCOME_SEARCH for "income" and LIMIT_EXPENSE_SEARCH for any
            // other type.
            if (this.pageParams.type == "income")
            {
                r = new ReportPageInfo()
                {
                    PageID = "LIMIT_INCOME_SEARCH",
                    PageTitle = string.Format("{0}报表", title)
                };
            }
            else
            {
                r = new ReportPageInfo()
                {
                    PageID = "LIMIT_EXPENSE_SEARCH",
                    PageTitle = string.Format("{0}报表", title)
                };
            }
            return r;
        }
    }
}
