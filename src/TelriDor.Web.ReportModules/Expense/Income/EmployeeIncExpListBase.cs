/*
 * Prepares the income and expense summary list page for one grouping (department, btype, areatype
 * or employee, read from dbname). Initialize fills Context with a default filter object, labels,
 * one visibility flag per grouping and the print and export permission keys. It then resets
 * pageParams to the month-to-date period and the user's sid and builds a
 * QueryPTypeSaleListDataProvider from them as DataSource. GetPageInfo and InitConfigId both split
 * department from every other grouping, so btype, areatype and employee share the employee page id
 * and saved configuration.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Expense.Income
{
    /// <summary>
    /// Controller for the summary list: it defaults the period to the first of the current month
    /// through today and clears all item filters.
    /// </summary>
    public class EmployeeIncExpListBase : ReportBaseController<QueryPTypeSaleListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // This object only feeds the page's filter controls through Context["obj"]; the query
            // itself reads pageParams, which are reset to the same values further down.
            HashObject value = new HashObject();
            var this_time = DateTime.Now;
            // Built from the year and month of this_time with day 1, then formatted yyyy-MM-dd, so
            // the period always begins on the first of the current month.
            value["startdate"] = new DateTime(this_time.Year, this_time.Month, 1).ToString("yyyy-MM-dd");
            value["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");
            // The user's own sid becomes the default, overwriting whatever came in pageParams.
            value["sid"] = Config.UserInfoSetting.SID;
            value["sfullname"] = Config.UserInfoSetting.SFullName;
            this.Context["obj"] = value;
            String title = "";
            // ToString is called on type and dbname, so both must be non-null or Initialize throws
            // before anything reaches the page.
            var type = this.pageParams.type.ToString();
            var dbname = this.pageParams.dbname.ToString();
            // Only the exact string "income" picks the income word; any other value, including
            // "Income", gives the expense word.
            title = type == "income" ? "收入" : "费用";
            string atypeTitle = "";
            string rname = "";
            bool dVisible = false;
            bool bVisible = false;
            bool aVisible = false;
            bool eVisible = false;
            // Each known grouping sets its label, its row name and exactly one visibility flag; an
            // unknown dbname leaves both strings empty and all four flags false.
            switch (dbname)
            {
                case "department":
                    atypeTitle = "部门";
                    dVisible = true;
                    rname = "部门";
                    break;
                case "btype":
                    atypeTitle = "单位"; bVisible = true;
                    rname = "单位";
                    break;
                case "areatype":
                    atypeTitle = "地区"; aVisible = true;
                    rname = "地区";
                    break;
                case "employee":
                    atypeTitle = "职员"; eVisible = true;
                    rname = "职员";
                    break;
            }
            // Overwritten further down with the income or expense word alone, so that later value
            // is the one the page receives.
            this.Context["title"] = atypeTitle + title + "查询";
            this.Context["rname"] = rname;

            this.Context["startdate"] = new DateTime(this_time.Year, this_time.Month, 1).ToString("yyyy-MM-dd");
            this.Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");

            this.Context["IsT9Version"] = Core.VersionInfo.IsS9Version();
            this.Context["type"] = type;
            this.Context["dbname"] = dbname;
            this.Context["title"] = this.pageParams.type.ToString() == "income" ? "收入" : "费用";
            this.Context["atypeTitle"] = atypeTitle;
            this.Context["dbname"] = dbname;

            this.Context["aVisible"] = aVisible;
            this.Context["bVisible"] = bVisible;
            this.Context["dVisible"] = dVisible;
            this.Context["eVisible"] = eVisible;
            // The explanation is shown only for the region grouping.
            this.Context["explainVisible"] = dbname == "areatype";
            this.Context["QPVisible"] = false;

            // The first query always uses these defaults, whatever period came in the request.
            pageParams.startdate = new DateTime(this_time.Year, this_time.Month, 1).ToString("yyyy-MM-dd");
            pageParams.enddate = DateTime.Now.ToString("yyyy-MM-dd");
            pageParams.sid = Config.UserInfoSetting.SID;
            pageParams.dtypeid = "";
            pageParams.etypeid = "";
            pageParams.atypeid = "";

            // The provider is built after pageParams is reset, so it receives the month-to-date
            // period, the user's sid and empty dtypeid, etypeid and atypeid.
            this.Context["DataSource"] = new QueryPTypeSaleListDataProvider(this.pageParams);
            // The partner label depends on whether third-party payment is in use.
            this.Context["btypename"] = Config.UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";
            // Only dbname "employee" selects the employee keys; department, btype, areatype and
            // any unknown value take the department keys, each split by income versus expense.
            this.Context["LIMIT_PRINT"] = dbname == "employee" ? (type == "income" ? Config.LimitSetting.LIMIT_EMPLOYEE_INCOME_PRINT : Config.LimitSetting.IMIT_EMPLOYEE_EXPENSE_PRINT) : (type == "income" ? Config.LimitSetting.LIMIT_INCOME_DEPARTMENT_PRINT : Config.LimitSetting.LIMIT_DEPARTMENT_EXPENSE_PRINT);
            this.Context["LIMIT_EXPORT"] = dbname == "employee" ? (type == "income" ? Config.LimitSetting.LIMIT_EMPLOYEE_INCOME_EXPORT : Config.LimitSetting.LIMIT_EMPLOYEE_EXPENSE_EXPORT) : (type == "income" ? Config.LimitSetting.LIMIT_INCOME_DEPARTMENT_EXPORT : Config.LimitSetting.LIMIT_DEPARTMENT_EXPENSE_EXPORT);
            this.Context["DefaultRowCount"] = Settings.DefaultRowCount;
        }
        /// <summary>
        /// Department gets its own page id and a title ending in 查询; every other grouping shares
        /// the employee page id and a title ending in 报表. For dbname "btype" and type "income" the
        /// title is 单位收入报表.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            String title = "";
            var type = this.pageParams.type.ToString();
            var dbname = this.pageParams.dbname.ToString();
            title = type == "income" ? "收入" : "费用";
            string atypeTitle = "";
            switch (dbname)
            {
                case "department":
                    atypeTitle = "部门";
                    break;

                case "btype":
                    atypeTitle = "单位";
                    break;

                case "areatype":
                    atypeTitle = "地区";
                    break;

                case "employee":
                    atypeTitle = "职员";
                    break;
            }
            if (this.pageParams.dbname == "department")
            {
                return new Core.Pages.ReportPageInfo()
                {
                    PageID = "LIMIT_INCOME_DEPARTMENT_SEARCH",
                    PageTitle = string.Format("{0}{1}查询", atypeTitle, title)
                };
            }
            else
            {
                return new Core.Pages.ReportPageInfo()
                {
                    PageID = "LIMIT_INCOME_EMPLOYEE_SEARCH",
                    PageTitle = string.Format("{0}{1}报表", atypeTitle, title)
                };
            }
        }

        /// <summary>
        /// Department pages and all other groupings get separate saved configurations, each with
        /// the suffix "_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string config_id = base.InitConfigId(entity);
            if (this.pageParams.dbname == "department")
            {
                config_id = "LIMIT_INCOME_DEPARTMENT_SEARCH";
            }
            else
            {
                config_id = "LIMIT_INCOME_EMPLOYEE_SEARCH";
            }
            return string.Format("{0}_0", config_id);
        }
    }
}
