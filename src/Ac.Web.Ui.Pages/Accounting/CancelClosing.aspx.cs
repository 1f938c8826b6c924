/*
 * Serves the cancel-closing page. Initialize reads the cached current period for the account set,
 * shows its name and date bounds, and lists the earlier periods the user may return to. Processing
 * stamps the login's Sid on the request and hands it to IClosingService.CancelClosing. With no
 * cached period the page shows 无, empty bounds, year and month 0, and a null period list.
 */
using System.Collections.Generic;
using System.Linq;
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.Cache;
using Ac.Web.Core;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using SqlSugar; 
using Models;
using System;
using Ac.Model.QueryParams.Accounting;


namespace Ac.Web.Ui.Pages.Accounting
{
    public class CancelClosing : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //取开账日期，即是账套日期
            Ac_Bas_Period_Cache cacheDate = CachePeriod.GetData(LoginUserInfo.Sid);

            int year = 0;
            int month = 0;
            string max = string.Empty;
            string min = string.Empty;
            Context["periodSource"] = null;
            // These defaults stand unless SetPeriodInfo runs, which happens only when a period is
            // cached.
            Context["periodSelectIndex"] = 0;

            if (cacheDate != null)
            {
                year = cacheDate.FYear;
                month = cacheDate.FMonth;
                Context["periodInfo"] = $"{year}年{month}期间";
                max = cacheDate.FEndData.Format("yyyy-MM-dd");
                min = cacheDate.FbeginData.Format("yyyy-MM-dd");
                Context["billDateMaxValue"] = max;
                Context["billDateMinValue"] = min;
                SetPeriodInfo(cacheDate);
            }
            else
            {
                Context["periodInfo"] = "无";
                Context["billDateMaxValue"] = max;
                Context["billDateMinValue"] = min;
            }
            Context["year"] = year;
            Context["month"] = month;
        }

        [WebMethod]
        public ObjResult<bool> Processing(ClosingDto par)
        {
            // Sid always comes from the login, overriding whatever the client posted.
            par.Sid = LoginUserInfo.Sid;
            return IocManager.Resolve<IClosingService>().CancelClosing(par);
        }

        private void SetPeriodInfo(Ac_Bas_Period_Cache cacheDate)
        {
            var nextRunPerio = Ac.Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(2);

            // Each period's first day is built from FYear and a zero-padded FMonth. Rows from the
            // start-using period up to, but not including, the current one are kept, newest first.
            var periodSource2 = DbManger.Ado.SqlQuery<Models.Ac_Bas_Period_Db>(@"select t.FYear,t.FMonth from (
                SELECT *, CONVERT(DATETIME,  CAST(FYear AS VARCHAR(4)) + '-' +  RIGHT('0' + CAST(FMonth AS VARCHAR(2)), 2) + '-01')  AS DateResult  from Ac_Bas_Period )
                t where t.DateResult >= @startDate  AND t.DateResult < @endtDate
                order by t.FYear desc,t.FMonth desc", new
            {
                startDate = new DateTime((int)nextRunPerio.FYear, (int)nextRunPerio.FMonth, 1).Format("yyyy-MM-dd"),
                endtDate = new DateTime(cacheDate.FYear, cacheDate.FMonth, 1).Format("yyyy-MM-dd")
            });
            if (!periodSource2.Any())
            {
                // With no earlier period the dropdown gets one blank entry instead of an empty
                // list.
                Context["periodSource"] = new List<object> { new PeriodItem<string, string>("", "") };
                return;
            }
            // The first field is the year followed by a two-digit month (FMonth 3 gives 03); the
            // second joins year and month with a comma.
            var periodSource =
                periodSource2.Select(p => new PeriodItem<string, string>($"{p.FYear}{p.FMonth.ToString().PadLeft(2, '0')}",
                    $"{p.FYear},{p.FMonth}")).ToList();

            Context["periodSource"] = periodSource;
        }
    }
}
