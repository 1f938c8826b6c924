/*
 * Sets up the detail report page for income or expense amounts broken down by one dimension.
 * Initialize works out display titles from pageParams.type and pageParams.dbname. It then rewrites
 * pageParams.stypeid from a SID into the matching bas_stype typeid and passes pageParams to a
 * QueryIncExpDetailBaseDataProvider stored in Context. The print and export permission keys depend
 * on both dbname and type. GetPageInfo, InitConfigId and GetPageConfigID repeat the same type and
 * dbname tests to choose the page title, the layout config id and the config id substitutions.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    public class IncExpDetailBase : TelriDor.Web.Core.Pages.ReportBaseController<QueryIncExpDetailBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            string title = "";
            // pageParams.type must be set, because calling ToString on a null string throws
            // NullReferenceException. Any value other than "income" gets the expense title.
            string type = this.pageParams.type.ToString();
            if (type == "income")
            {
                title = "收入";
            }
            else
            {
                title = "费用";
            }
            Context["title"] = title;

            string atypeTitle = "";
            // An unknown or null dbname matches no case and leaves atypeTitle empty, so later
            // titles carry only the income or expense label.
            switch (this.pageParams.dbname)
            {
                case "department": { atypeTitle = "部门"; } break;
                case "btype": { atypeTitle = "单位"; } break;
                case "areatype": { atypeTitle = "地区"; } break;
                case "employee": { atypeTitle = "职员"; } break;
            }
            Context["atypeTitle"] = atypeTitle;
            Context["startdate"] = this.pageParams.startdate.ToString();
            Context["enddate"] = this.pageParams.enddate.ToString();

            // stypeid arrives as a numeric SID and is replaced in place by the typeid column of
            // its bas_stype row. This has to happen before the data provider is built on the next
            // step, because the provider sends stypeid to the stored procedure as a typeid.
            // int.Parse throws if stypeid is null or not numeric.
            this.pageParams.stypeid = GetStypeid(int.Parse(this.pageParams.stypeid))["typeid"].ToString();//默认表类型

            Context["DataSource"] = new QueryIncExpDetailBaseDataProvider(this.pageParams);

            Context["btypename"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";

            var dbname = this.pageParams.dbname.AsEmptyIfNull();

            // With a dbname, employee reports use the employee permission keys and every other
            // dimension uses the department keys. Without one, the general income or expense keys
            // apply. Example: dbname "btype" with type "pay" gives LIMIT_DEPARTMENT_EXPENSE_PRINT
            // and LIMIT_DEPARTMENT_EXPENSE_EXPORT.
            if (!string.IsNullOrEmpty(dbname))
            {
                Context["LIMIT_PRINT"] = dbname == "employee" ? type == "income" ? LimitSetting.LIMIT_EMPLOYEE_INCOME_PRINT : LimitSetting.IMIT_EMPLOYEE_EXPENSE_PRINT : type == "income" ? LimitSetting.LIMIT_INCOME_DEPARTMENT_PRINT : LimitSetting.LIMIT_DEPARTMENT_EXPENSE_PRINT;
                Context["LIMIT_EXPORT"] = dbname == "employee" ? type == "income" ? LimitSetting.LIMIT_EMPLOYEE_INCOME_EXPORT : LimitSetting.LIMIT_EMPLOYEE_EXPENSE_EXPORT : type == "income" ? LimitSetting.LIMIT_INCOME_DEPARTMENT_EXPORT : LimitSetting.LIMIT_DEPARTMENT_EXPENSE_EXPORT;
            }
            else
            {
                Context["LIMIT_PRINT"] = type == "income" ? LimitSetting.LIMIT_INCOME_PRINT : LimitSetting.LIMIT_EXPENSE_SEARCH_PRINT;
                Context["LIMIT_EXPORT"] = type == "income" ? LimitSetting.LIMIT_INCOME_EXPORT : LimitSetting.LIMIT_EXPENSE_SEARCH_EXPORT;
            }
        }
        /// <summary>
        /// Recomputes both titles instead of reading them from Context, and also writes
        /// Context["title"]. For example, dbname "employee" with type "income" gives the employee
        /// label, then the income label, then the detail-report suffix.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            string title = "";
            string type = this.pageParams.type.ToString();
            if (type == "income")
            {
                title = "收入";
            }
            else
            {
                title = "费用";
            }
            Context["title"] = title;
            string atypeTitle = "";
            switch (this.pageParams.dbname)
            {
                case "department": { atypeTitle = "部门"; } break;
                case "btype": { atypeTitle = "单位"; } break;
                case "areatype": { atypeTitle = "地区"; } break;
                case "employee": { atypeTitle = "职员"; } break;
            }
            ReportPageInfo r = new ReportPageInfo()
            {
                PageTitle = string.Format("{0}{1}明细报表", atypeTitle, title)
            };
            return r;
        }

        /// <summary>
        /// Looks up bas_stype.typeid for one SID through a parameterized query and returns the
        /// first row. The database context is disposed before the row is returned.
        /// </summary>
        public IHashObject GetStypeid(int sid)
        {
            IHashObject oneRow = null;
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@sid", sid);
                oneRow = db.SelectFirstRow("select typeid from bas_stype where SID = @sid", param);
            }
            return oneRow;
        }

        /// <summary>
        /// When dbname is one of the four known dimensions, the base config id is discarded, so
        /// every report on that dimension shares one layout id such as "btype_0". Any other dbname
        /// keeps the base id with "_0" appended.
        /// </summary>
        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            var configID = base.InitConfigId(entity);

            if (this.pageParams.dbname == "department")
            {
                configID = "department";
            }
            if (this.pageParams.dbname == "btype")
            {
                configID = "btype";
            }
            if (this.pageParams.dbname == "areatype")
            {
                configID = "areatype";
            }
            if (this.pageParams.dbname == "employee")
            {
                configID = "employee";
            }
            return string.Format("{0}_0", configID);
        }

        /// <summary>
        /// Remaps config id "401". Employee income reports use "402", and every "pay" report uses
        /// "403" whatever its dbname. The two tests cannot both match, because type cannot hold
        /// both values.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            IDictionary<string, string> replace = base.GetPageConfigID(pageConfigID);

            if (this.pageParams.type.ToString() == "income" && this.pageParams.dbname == "employee" && replace.Keys.Contains("401"))
            {
                replace["401"] = "402";
            }

            if (this.pageParams.type.ToString() == "pay" && replace.Keys.Contains("401"))
            {
                replace["401"] = "403";
            }
            
            return replace;
        }

        /// <summary>
        /// Ajax-callable method that returns the load URL for a bill type by delegating to
        /// SelectorUtilsService.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
