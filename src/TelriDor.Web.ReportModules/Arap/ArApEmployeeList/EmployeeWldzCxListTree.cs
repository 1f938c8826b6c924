/*
 * Sets up the employee receivable/payable summary page. Initialize fills Context with the
 * department-display setting, a default date range from the month-processing date to the current
 * date, a ListTreeDataProvider, a currency list for the selector, and the print and export limits.
 */
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using System.Linq;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Data;


namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    public class EmployeeWldzCxListTree : ReportBaseController<ListTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["startdate"] = StypeMonthProcSetting.MonthProcDate;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["EmployeeWldzCxListDataSource"] = new ListTreeDataProvider(pageParams);
            Context["accurrency"] = GetAC_CURRENCY();
            Context["isprint"] = LimitSetting.LIMIT_EMPLOYEEWLDZ_PRINT;
            Context["isexport"] = LimitSetting.LIMIT_EMPLOYEEWLDZ_EXPORT;
        }
        /// <summary>
        /// All currencies are read, then an entry with cid 0 and the all-currencies label is
        /// inserted at position 0, so it is listed first; that entry carries no rate.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                IHashObjectList theAc_Currency = context.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                theAc_Currency.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return theAc_Currency;
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            // The page title is the payable one whatever the NType value.
            return new ReportPageInfo
            {
                PageID = "LIMIT_EMPLOYEEWLDZ_SEARCH",
                PageTitle = "职员往来应付查询"
            };
        }
    }
}
