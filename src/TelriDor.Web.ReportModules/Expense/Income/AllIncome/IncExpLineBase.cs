/*
 * Sets up the linear income or expense report page. Initialize records the type, dates and four id
 * filters in Context, then replaces null btypeid, etypeid and atypeid with empty strings on
 * pageParams. It then builds a QueryIncExpLineBaseDataProvider from those params. stypeid is left
 * as given, and the provider converts it to a typeid at query time. GetPageInfo and InitConfigId
 * return fixed page and config ids, and only the title varies with type.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    public class IncExpLineBase : ReportBaseController<QueryIncExpLineBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // pageParams.type must be non-null, because ToString on a null string throws. Any
            // value other than "income" is treated as expense.
            var type = this.pageParams.type.ToString();
            // These Context values are taken before the null defaults below, so a null btypeid,
            // etypeid, stypeid or atypeid is stored here as an empty string.
            Context["type"] = type;
            Context["title"] = type == "income" ? "收入" : "费用";
            Context["startdate"] = this.pageParams.startdate.ToString();
            Context["enddate"] = this.pageParams.enddate.ToString();
            Context["btypeid"] = this.pageParams.btypeid == null ? "" : this.pageParams.btypeid.ToString();
            Context["etypeid"] = this.pageParams.etypeid == null ? "" : this.pageParams.etypeid.ToString();
            Context["stypeid"] = this.pageParams.stypeid == null ? "" : this.pageParams.stypeid.ToString();
            Context["atypeid"] = this.pageParams.atypeid == null ? "" : this.pageParams.atypeid.ToString();

            // The provider passes these filters straight into stored procedure parameters, so null
            // filters reach it as empty strings.
            this.pageParams.atypeid = this.pageParams.atypeid == null ? "" : this.pageParams.atypeid;
            this.pageParams.startdate = this.pageParams.startdate;
            this.pageParams.enddate = this.pageParams.enddate;
            
            this.pageParams.btypeid = this.pageParams.btypeid == null ? "" : this.pageParams.btypeid;
            this.pageParams.etypeid = this.pageParams.etypeid == null ? "" : this.pageParams.etypeid;
            this.pageParams.stypeid = this.pageParams.stypeid;
            this.pageParams.usercode = this.pageParams.usercode;
            this.pageParams.fullname = this.pageParams.fullname;

            // Built after the null defaults, so the query sees empty strings rather than null for
            // btypeid, etypeid and atypeid.
            Context["DataSource"] = new QueryIncExpLineBaseDataProvider(this.pageParams);

            // Line reports use the general income or expense permission keys whatever the dbname.
            Context["LIMIT_PRINT"] = type == "income" ? LimitSetting.LIMIT_INCOME_PRINT : LimitSetting.LIMIT_EXPENSE_SEARCH_PRINT;
            Context["LIMIT_EXPORT"] = type == "income" ? LimitSetting.LIMIT_INCOME_EXPORT : LimitSetting.LIMIT_EXPENSE_SEARCH_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            var type = this.pageParams.type.ToString();
            var title = type == "income" ? "收入" : "费用";
            ReportPageInfo r = new ReportPageInfo()
            {
                PageID = "LIMIT_IncExpLineBase_SEARCH",
                PageTitle = string.Format("{0}线性报表", title)
            };
            return r;
        }

        /// <summary>
        /// Every call returns "LIMIT_IncExpLineBase_0"; neither the entity nor the base
        /// implementation is consulted.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configID = "LIMIT_IncExpLineBase";
            return string.Format("{0}_0", configID);
        }
    }
}
