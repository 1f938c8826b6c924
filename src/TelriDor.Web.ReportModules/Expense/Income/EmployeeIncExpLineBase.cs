/*
 * Prepares the income/expense line report page. Initialize reads the page parameters and fills
 * Context with titles, filter values, visibility flags and permission codes. It then normalizes
 * the parameters and hands them to a new EmployeeIncExpLineDataProvider as the page's data source.
 * GetStypeid looks up a typeid in bas_stype for a sid, and its result feeds both the Context entry
 * and the stypeid the provider sends to the stored procedure. GetPageInfo rebuilds the same
 * income/expense and entity titles to name the page and choose its page id.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Expense.Income
{
    public class EmployeeIncExpLineBase : ReportBaseController<EmployeeIncExpLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            String title = "";
            var type = this.pageParams.type.ToString();
            var dbname = this.pageParams.dbname.ToString();
            // Only the exact value "income" selects the income title (收入); any other type,
            // including an empty one, gets the expense title (费用).
            title = type == "income" ? "收入" : "费用";
            this.Context["type"] = type;
            this.Context["title"] = title;
            this.Context["dbname"] = dbname;
            this.Context["startdate"] = this.pageParams.startdate.ToString();
            this.Context["enddate"] = this.pageParams.enddate.ToString();
            this.Context["dtypeid"] = this.pageParams.dtypeid.ToString();
            this.Context["etypeid"] = (this.pageParams.etypeid ?? "").ToString();
            this.Context["sid"] = this.pageParams.sid.ToString();
            // Runs a bas_stype query through GetStypeid, and the typeid column of the returned row
            // becomes the stypeid shown on the page.
            this.Context["stypeid"] = GetStypeid(this.pageParams.sid)["typeid"].ToString();
            this.Context["atypeid"] = (this.pageParams.atypeid ?? "").ToString();
            string atypeTitle = "";
            // Maps the entity kind to its display label; a dbname outside these four leaves
            // atypeTitle empty.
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
            this.Context["atypeTitle"] = atypeTitle;
            // The detail view is offered only for employee and btype reports.
            this.Context["mxVisible"] = dbname == "employee" || dbname == "btype" ? true : false;

            this.Context["QPVisible"] = false;
            // Null atypeid and etypeid become empty strings here, before the provider is built at
            // the end of this method, so the stored procedures receive empty text rather than
            // null.
            pageParams.atypeid = pageParams.atypeid == null ? "" : pageParams.atypeid;
            pageParams.startdate = pageParams.startdate;
            pageParams.enddate = pageParams.enddate;
            pageParams.etypeid = pageParams.etypeid == null ? "" : pageParams.etypeid;
            // stypeid is not set by the caller; it is derived from sid by a second GetStypeid
            // query and reaches the provider inside pageParams.
            pageParams.stypeid = GetStypeid(this.pageParams.sid)["typeid"].ToString();
            pageParams.usercode = pageParams.usercode;
            pageParams.fullname = pageParams.fullname;
            // This must come after the normalization above, because the provider keeps this same
            // pageParams instance and reads it when querying.
            this.Context["DataSource"] = new EmployeeIncExpLineDataProvider(this.pageParams);
            // Only dbname "employee" picks the employee permission codes; department, btype and
            // areatype all use the department codes. For example, dbname=btype with type=income
            // gives LIMIT_INCOME_DEPARTMENT_PRINT.
            this.Context["LIMIT_PRINT"] = dbname == "employee" ? (type == "income" ? Config.LimitSetting.LIMIT_EMPLOYEE_INCOME_PRINT : Config.LimitSetting.IMIT_EMPLOYEE_EXPENSE_PRINT) : (type == "income" ? Config.LimitSetting.LIMIT_INCOME_DEPARTMENT_PRINT : Config.LimitSetting.LIMIT_DEPARTMENT_EXPENSE_PRINT);
            //导出
            this.Context["LIMIT_EXPORT"] = dbname == "employee" ? (type == "income" ? Config.LimitSetting.LIMIT_EMPLOYEE_INCOME_EXPORT : Config.LimitSetting.LIMIT_EMPLOYEE_EXPENSE_EXPORT) : (type == "income" ? Config.LimitSetting.LIMIT_INCOME_DEPARTMENT_EXPORT : Config.LimitSetting.LIMIT_DEPARTMENT_EXPENSE_EXPORT);
            this.Context["DefaultRowCount"] = Settings.DefaultRowCount;
        }

        /// <summary>
        /// Opens its own database context on each call and returns the first row of the bas_stype
        /// lookup for sid; callers read its typeid field.
        /// </summary>
        public IHashObject GetStypeid(int sid)
        {
            IHashObject ret = null;
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var pars = new TelriDor.DbConnection.SqlDbParameters();
                pars.Add("@sid", sid);
                ret = db.SelectFirstRow("select typeid from bas_stype where SID = @sid", pars);
            }
            return ret;
        }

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
            // Department pages get the 查询 title suffix and the department page id, and every other
            // dbname gets 报表 and the employee page id. For example, dbname=employee with
            // type=expense yields the title 职员费用线性报表.
            if (this.pageParams.dbname == "department")
            {
                return new Core.Pages.ReportPageInfo()
                {
                    PageID = "LIMIT_INCOME_DEPARTMENT_SEARCH",
                    PageTitle = string.Format("{0}{1}线性查询", atypeTitle, title)
                };
            }
            else
            {
                return new Core.Pages.ReportPageInfo()
                {
                    PageID = "LIMIT_INCOME_EMPLOYEE_SEARCH",
                    PageTitle = string.Format("{0}{1}线性报表", atypeTitle, title)
                };
            }
        }
    }
}
