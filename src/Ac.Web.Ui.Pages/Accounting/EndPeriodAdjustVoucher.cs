/*
 * Builds the defaults for the exchange gain/loss voucher page. PageBindData fills a voucher DTO
 * with fixed type, comment and immediate posting. It then checks whether a period is cached for
 * the login Sid: if so, the bill date and allowed date range come from that period; if not, they
 * come from the current month. When a period exists, the user's permission flag is applied and the
 * gain/loss account is looked up to prefill the account fields.
 */
using Ac.Core.Cache;
using Ac.Model.Cache;
using Ac.Model.FinanceProcess;
using Ac.Web.Core;
using Galbenia.Web.Script;
using System;
using Models;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 期末调汇
    /// </summary>
    public class EndPeriodAdjustVoucher : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.PageBindData();
        }

        /// <summary>
        /// 绑定页面数据
        /// </summary>
        private void PageBindData()
        {
            Context.SetAcPeriodInfo();

            Ac_Bas_Period_Cache cache = CachePeriod.GetData(LoginUserInfo.Sid);

            var info = new EndPeriodAdjustVoucherDto();
            info.Type = 1;
            info.Comment = "结转汇兑损益";
            info.FullName = string.Empty;
            info.Aid = 0;
            info.PostImmediately = true;

            // Without a cached period, the date range falls back to the current calendar month and
            // the action is disabled whatever the user's permission.
            if (cache == null)
            {
                info.BillDate = DateExtension.EndMonth.Format("yyyy-MM-dd");
                Context["MinBillDate"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
                Context["MaxBillDate"] = DateExtension.EndMonth.Format("yyyy-MM-dd");

                Context["Limit_Voucher_Exchange"] = false;
            }
            else
            {
                info.BillDate = cache.FEndData.Format("yyyy-MM-dd");
                Context["MinBillDate"] = cache.FbeginData.Format("yyyy-MM-dd");
                Context["MaxBillDate"] = cache.FEndData.Format("yyyy-MM-dd");

                Context["Limit_Voucher_Exchange"] = UserPermission.Limit_Voucher_Exchange;

                // 汇兑损益科目【6061】
                var account = DbManger.Queryable<Ac_Bas_Account_Db>()
                                .Where(p => p.Sid == 2 && p.UserCode == "6061" && p.SonNum == 0)
                                .Select(p => new Ac_Bas_Account_Dto
                                {
                                    Id = p.Id,
                                    FullName = p.FullName,
                                    UserCode = p.UserCode
                                }).First();

                // If the lookup yields null, FullName stays empty and Aid stays 0.
                if (account != null)
                {
                    // The display text is the code, two spaces, then the account name.
                    info.FullName = account.UserCode + "  " + account.FullName;
                    info.Aid = account.Id;
                }
            }

            Context["obj"] = info;
        }
    }
}
