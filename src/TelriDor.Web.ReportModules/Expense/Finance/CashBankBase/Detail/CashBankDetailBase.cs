/*
 * Sets up the cash and bank ledger detail page. Initialize fills the page context with filter
 * labels, an opening balance and a data provider built on the same page parameters. GetPreTotal
 * calls the detail procedure only to read its output balances and ignores the returned rows.
 * Because GetPreTotal runs before the provider is created, a null StypeId has already been
 * defaulted when the provider receives the shared parameter object.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;


using TelriDor.Web.Config;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase.Detail
{
    public class CashBankDetailBase : ReportBaseController<CashBankDetailBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["atypeName"] = pageParams.afullname;
            Context["total"] = GetPreTotal().ToTotal().ToString("N");
            Context["cidname"] = pageParams.cidname;
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["DataSource"] = new CashBankDetailBaseDataProvider(pageParams);
            // Exactly one of fvisible and visible is true, which switches the page between
            // foreign-currency and local-currency display.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["fvisible"] = true;
                Context["visible"] = false;
            }
            else
            {
                Context["fvisible"] = false;
                Context["visible"] = true;
            }
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["btypename"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";
            Context["LIMIT_PRINT"] = LimitSetting.LIMIT_CASH_BANK_PRINT;
            Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_CASH_BANK_EXPORT;
        }

        /// <summary>
        /// 获取截至查询时段的期初余额
        /// </summary>
        private decimal GetPreTotal()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                decimal preTotal = 0.00m;
                decimal preTotalfor = 0.00m;
                // A missing StypeId is replaced with a fixed default and written back to
                // pageParams, so every later reader of the same object sees the default.
                if (pageParams.StypeId == null)
                {
                    pageParams.StypeId = "00001";
                }
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@OperatorId", pageParams.OperatorId);
                ps.Add("@StartDate", pageParams.StartDate);
                ps.Add("@EndDate", pageParams.EndDate);
                ps.Add("@AID", pageParams.AID);
                ps.Add("@StypeId", pageParams.StypeId);
                ps.Add("@Cid", pageParams.Cid);
                // The balance outputs are declared as decimals with precision 28 and scale 8, and
                // each starts at zero.
                ps.Add("@PreQty", 0.00m, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                ps.Add("@PreTotal", 0.00m, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                ps.Add("@PreTotalFor", 0.00m, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                ps.Add("@OrderBy", pageParams.OrderBy);
                ps.Add("@Flag", pageParams.Flag);
                ps.Add("@chkRed", pageParams.chkRed);
                // The returned table is discarded. Only the output parameters matter, and they are
                // read after the call completes.
                ctx.QueryDataTable("Web_QueryCashBankDetail", ps, null, null, CommandType.StoredProcedure, true);

                preTotal = ps.Get<decimal>("@PreTotal");
                preTotalfor = ps.Get<decimal>("@PreTotalFor");
                // Foreign-currency mode returns @PreTotalFor and all other cases return @PreTotal.
                // The value not chosen is read but left unused.
                if (UserConfigSetting.IsForeignCurrency)
                {
                    return preTotalfor;
                }
                else
                {
                    return preTotal;
                }
            }
        }

        /// <summary>
        /// Exposed to the page's script as a web method that only forwards the bill type to the
        /// selector service.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_CASH_BANK_SEARCH",
                PageTitle = "现金银行明细账"
            };
        }
    }

}
