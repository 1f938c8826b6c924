/*
 * Builds the page context for the cost tree report. It reads user and permission settings for the
 * stype display and the search, print and export buttons, then loads the period list and the
 * current period. Each of the two period lookups opens its own short-lived database context on
 * dbo.Sys_MonthProc. The data provider is built from pageParams as they stand when Initialize
 * runs. Both the config id and the page id are fixed to the search-limit key.
 */
using System.Data;
using System.Linq;
using System.Web;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeCosts.Tree
{
    public class SelfMadeCostsTree : ReportBaseController<SelfMadeCostsTreePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["showStype"] = TelriDor.Web.Config.UserConfigSetting.IfSType;
            this.Context["SearchButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADECOSTLIST_SEARCH;
            this.Context["PrintButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADECOSTLIST_PRINT;
            this.Context["ExportButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADECOSTLIST_EXPORT;
            // Periods fills the selector and period preselects the current one; period is 0 when
            // no current row exists.
            this.Context["Periods"] = this.GetPeriod();
            this.Context["period"] = this.GetCurrentPeriod();
            this.Context["costssource"] = new SelfMadeCostsTreeDataProvider(pageParams);
        }

        private Galbenia.Web.Script.IHashObjectList GetPeriod()
        {
           
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Rows come newest first. The row whose MonthNo equals the literal marker gets
                // that marker with year and period in brackets; other rows show only year and
                // period, giving one PeriodName per row.
                return db.Select(@"SELECT Period,CASE WHEN MonthNo='本期' THEN MonthNo+'（'+CAST(FYear AS NVARCHAR)+'年'+CAST(FPeriod AS NVARCHAR)+'期'+'）' ELSE CAST(FYear AS NVARCHAR)+'年'+CAST(FPeriod AS NVARCHAR)+'期' END AS PeriodName FROM dbo.Sys_MonthProc ORDER BY Period DESC");
            }
        }

        private int GetCurrentPeriod()
        {
            // Stays 0 when no row carries the current-period marker, so callers get 0 rather than
            // an exception.
            int period = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                Galbenia.Web.Script.IHashObject obj = db.SelectFirstRow("SELECT Period FROM dbo.Sys_MonthProc WHERE MonthNo='本期'");
                if (obj != null)
                {
                    period = obj.GetValue<int>("period", 0);
                }
                return period;
            }
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            string prefix = base.InitConfigId(entity);
            prefix = "LIMIT_SELFMADECOSTLIST_SEARCH";
            // The prefix is overwritten with a constant, so every entity yields
            // "LIMIT_SELFMADECOSTLIST_SEARCH_0".
            return string.Format("{0}_0", prefix);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageID = "LIMIT_SELFMADECOSTLIST_SEARCH", PageTitle = "生产成本统计树形表" };
        }
    }
}
