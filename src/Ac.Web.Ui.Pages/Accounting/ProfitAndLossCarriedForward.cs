/*
 * A page for carrying profit and loss forward. Initialize passes the cached period's year, month,
 * date range and default bill date to the client, or placeholder values when no period is cached.
 * Processing stamps the login Sid onto the request and refuses to run while a draft voucher exists
 * on or before the chosen bill date. Otherwise it hands the request to the carry-forward service,
 * whose result is returned as is.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Cache;
using Ac.Model.Enum.Bill;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 损益结转
    /// </summary>
    [NeedLogin]
    public class ProfitAndLossCarriedForward : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Ac_Bas_Period_Cache periodCache = CachePeriod.GetData(LoginUserInfo.Sid);

            // Year and month stay 0 when no period is cached.
            int year = 0;
            int month = 0;
            // This fallback upper bound applies only without a cached period; with one, it is
            // replaced by the period end date.
            string max = "2050-01-01";
            if (periodCache != null)
            {
                year = periodCache.FYear;
                month = periodCache.FMonth;
                Context["periodInfo"] = $"{year}年{month}期间";
                Context["billDateMinValue"] = periodCache.FbeginData.Format("yyyy-MM-dd");
                max = periodCache.FEndData.Format("yyyy-MM-dd");
                Context["BillDate"] = periodCache.FEndData.Format("yyyy-MM-dd");
            }
            else
            {
                Context["periodInfo"] = "无";
                // A fixed lower bound is used when no period is cached.
                Context["billDateMinValue"] = "2020-01-01";
                Context["BillDate"] = DateExtension.EndMonth.Format("yyyy-MM-dd");
            }

            Context["billDateMaxValue"] = max;
            Context["year"] = year;
            Context["month"] = month;
        }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Processing(ProfitAndLossCarriedForwardDto par)
        {
            // Sid comes from the login, overriding any value the client sent.
            par.Sid = LoginUserInfo.Sid;
            // A null comment becomes an empty string before the service call.
            par.Comment = par.Comment.IsNullOrEmpty() ? string.Empty : par.Comment;

            // 当前期间小于等于结转截至会计期间【FEndData】 的凭证是否有未记账的凭证
            var expressionable = new SqlSugar.Expressionable<Ac_Bill_Voucher_Index_Db>();
            // Any draft (unposted) voucher dated on or before the carry-forward date blocks
            // the carry-forward, whatever period it belongs to.
            expressionable.And(p => p.Sid == par.Sid && p.BillDate <= par.BillDate && p.BillState == BillState.Draft);
            // On a match the service is not called, and the result carries false with a message.
            if (DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Any(expressionable.ToExpression()))
            {
                return new ObjResult<bool>(false) { message = "当前会计期间内有未记账的凭证，不能结转损益，请确认！" };
            }

            return IocManager.Resolve<IProfitAndLossCarriedForwardService>().GenerateVoucher(par);
        }
    }
}
