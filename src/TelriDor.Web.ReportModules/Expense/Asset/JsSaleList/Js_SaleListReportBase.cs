/*
 * Controller for the bill list page. Its type value "gain" selects the profit permissions, and any
 * other value selects the asset ones. Initialize marks the first load and fills a missing start
 * date with the month-end date and a missing end date with today's date. It then computes the
 * opening total with GetTotal00, builds the data provider and puts the dates, provider and
 * permission keys into the page context. GetPageConfigID adjusts the base config map by type, and
 * GetLoadUrl is a web method that passes a bill type to SelectorUtilsService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsSaleList
{
    public class Js_SaleListReportBase : ReportBaseController<Js_SaleListReportBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            //第一次将开始日期设置为初始化日期
            pageParams.IsIniFlag = true; 
            //开始时间
            if (string.IsNullOrEmpty(pageParams.StartDate))
            {
                pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            }
            else
            {
                pageParams.StartDate = pageParams.StartDate.ToString();
            }
            //结束时间 
            if (string.IsNullOrEmpty(pageParams.EndDate))
            {
                pageParams.EndDate = UserConfigSetting.NowDate;
            }
            else
            {
                pageParams.EndDate = pageParams.EndDate.ToString();
            }
            // GetTotal00 reads the dates filled in above, so it has to run after them. The "N"
            // format adds group separators and two decimals, e.g. 1234.5 becomes 1,234.50 under an
            // en-US culture.
            Context["total"] = GetTotal00().ToString("N");
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;

            Js_SaleListReportBaseDataProvider list = new Js_SaleListReportBaseDataProvider(pageParams);
            Context["SaleListReportDataSource"] = list;
            Context["showbid"] =UserConfigSetting.UsedThirdPartyPay;
            // Any type other than "gain", including null, gets the asset print and export
            // permissions.
            Context["LIMIT_PRINT"] = pageParams.type=="gain" ? LimitSetting.LIMIT_PROFIT_PRINT : LimitSetting.LIMIT_ASSET_PRINT;
            Context["LIMIT_EXPORT"] = pageParams.type == "gain" ? LimitSetting.LIMIT_PROFIT_EXPORT : LimitSetting.LIMIT_ASSET_EXPORT;
            
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "单据列表"};
        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var _PageConfigID = base.GetPageConfigID(pageConfigID);
            // For any type other than "gain", a "407" entry in the map is given the value "408".
            // With type "gain" the map is returned exactly as the base built it.
            if(pageParams.type != "gain")
                if (_PageConfigID.Keys.Contains("407"))//如果传的根路径是损益表，要把损益表及下属权限都去掉
                    _PageConfigID["407"] = "408";
            return _PageConfigID;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Calls Web_AtypeBillDetailQuery with the same filters as the grid plus a flag of "00",
        /// and reads only total00 from the first row. It returns 0 when no row comes back or the
        /// row has no total00 column.
        /// </summary>
        private decimal GetTotal00()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                decimal total00 = 0.00M;
                var param = new SqlDbParameters();
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@StartDate", pageParams.StartDate.AsEmptyIfNull());
                param.Add("@EndDate", pageParams.EndDate.AsEmptyIfNull());
                param.Add("@OrderBy", pageParams.OrderBy.AsEmptyIfNull());
                param.Add("@SID", pageParams.SID.AsEmptyIfNull());
                param.Add("@AID", pageParams.AID);
                param.Add("@Flag ", "00");                       //月结前显示“00”
                var row = dbContext.SelectFirstRow("Web_AtypeBillDetailQuery", param,
                 commandType: System.Data.CommandType.StoredProcedure);
                if (row != null)
                    if (row.ContainsKey("total00"))
                        total00 = Convert.ToDecimal(row["total00"]);
                return total00;
            }
        }

    }
}
