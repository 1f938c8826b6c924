/*
 * Sets up the balance-sheet report page. Initialize first fills the page parameters with defaults:
 * the current user's operating party, category 1, and, when no end date has been posted, top level
 * with zero balances shown. It then builds the data provider from those parameters and puts it in
 * the page context. It also puts the start date of the latest month-end period from
 * GetMonthEndInfo, today's date and the print and export permission keys there for the page
 * template. The provider is created after the defaults are set because it holds these same
 * parameters.
 */
using System;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsBasset
{
    public class Js_BassetReportBase : ReportBaseController<Js_BassetReportBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            pageParams.SID = TelriDor.Web.Config.UserInfoSetting.SID.ToString();//初始化默认经营方
            pageParams.Category = 1;//类别
            // An empty end date marks a first open before any search. Only then are Level and
            // HideZero reset, so values posted by the user survive later requests.
            if (string.IsNullOrEmpty(pageParams.enddate))
            {
                pageParams.Level = 1;//默认顶层级
                pageParams.HideZero = false;//隐藏零余额
            }
            // The provider decides from enddate whether its first query is skipped, so it must be
            // built after the defaults above.
            Js_BassetReportBaseDataProvider list = new Js_BassetReportBaseDataProvider(pageParams);
            Context["list"] = list;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dateInfo = GetMonthEndInfo(TelriDor.Web.Config.UserInfoSetting.SID, dbContext);//开始日期
                // Empty text when no month-end row exists or its StartDate is null. Otherwise the
                // date is formatted as four-digit year, month and day joined by dashes.
                Context["startdate"] =dateInfo == null ? string.Empty : dateInfo["startdate"] == null? string.Empty: Convert.ToDateTime(dateInfo["startdate"]).ToString("yyyy-MM-dd");//开始日期
            }
            Context["nowdate"] = UserConfigSetting.NowDate;//截止日期
            Context["LIMIT_PRINT"] = LimitSetting.LIMIT_ASSET_PRINT;//打印
            Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_ASSET_EXPORT;//导出
            // The style class name is given only on the first open (no end date). Once an end date
            // is posted it becomes empty.
            Context["LabelStyle"] = string.IsNullOrEmpty(pageParams.enddate) ? "LabelStyle" : "";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageID = "LIMIT_ASSET_SEARCH", PageTitle = "资产负债表" };//LIMIT_ASSET_SEARCH->资产表权限的根路径
        }

        /// <summary>
        /// 获取月末信息
        /// </summary>
        private Galbenia.Web.Script.IHashObject GetMonthEndInfo(int sid, IDbContext dbContext)
        {
            Galbenia.Web.Script.IHashObject dateInfo = null;
            // With independent closing off, the row for the highest period across all of
            // Sys_MonthProc is read. With it on, both the MAX(Period) subquery and the outer
            // filter are limited to the given sid. The caller handles a null result.
            if (!UserConfigSetting.StypeIndependentOpen)
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("SELECT top 1 StartDate,period as thisperiod, DATEADD(dd, -1, StartDate) AS pEndDate FROM Sys_MonthProc ");
                sql.Append("WHERE Period = ( SELECT MAX(Period) FROM Sys_MonthProc)");
                dateInfo = dbContext.SelectFirstRow(sql.ToString(), null, dbContext.Transaction); //开始日期
            }
            else //独立结账
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("SELECT top 1 StartDate,period as thisperiod, DATEADD(dd, -1, StartDate) AS pEndDate FROM Sys_MonthProc ");
                sql.Append("WHERE Period = ( SELECT MAX(Period) FROM Sys_MonthProc WHERE SID=" + sid + ") AND SID=" + sid + "");
                dateInfo = dbContext.SelectFirstRow(sql.ToString() ?? "", null, dbContext.Transaction);//开始日期
            }
            return dateInfo;
        }
    }
}
