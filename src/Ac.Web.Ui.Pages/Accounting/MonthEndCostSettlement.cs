/*
 * A page for month-end cost carry-forward. Initialize shows two periods as six-character yearmonth
 * strings, or "无" when missing: the accounting period from the period cache and the ERP's current
 * period from Sys_MonthProc. The action is allowed only when an accounting period is cached. Both
 * web methods re-read the period cache on each call and map it to a period DTO. They pass that DTO
 * to the cost voucher service to check for existing vouchers or to create them; with no cached
 * period they return false or an empty list.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model.Cache;
using Ac.Model.Enum;
using Ac.Model.S3;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using Models;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 月末成本结转
    /// </summary>
    public class MonthEndCostSettlement : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // 会计期间信息
            Ac_Bas_Period_Cache cache = CachePeriod.GetData(LoginUserInfo.Sid);
            if (cache != null)
            {
                // Months below 10 get a leading zero: month 7 is appended as "07" and month 11 as
                // "11", giving six characters for a four-digit year.
                string periodString = $"{cache.FYear}{(cache.FMonth < 10 ? "0" + cache.FMonth : cache.FMonth.ToString())}";
                Context["acPeriodInfo"] = periodString;

                Context["Limit_Voucher_Cost_Forward"] = UserPermission.Limit_Voucher_Cost_Forward;
            }
            else
            {
                Context["acPeriodInfo"] = "无";
                Context["Limit_Voucher_Cost_Forward"] = false;
            }

            var erpMothProcess = DbManger.Ado.SqlQuerySingle<Sys_MonthProc_Db>(@" select FYear,FPeriod from Sys_MonthProc where SID=2  and MonthNo='本期'");
            // A missing row, or an FYear of 0, is treated as no ERP period; the row read is the
            // one for SID 2 whose MonthNo is '本期'.
            if (erpMothProcess != null && erpMothProcess.FYear > 0)
            {
                string periodString = $"{erpMothProcess.FYear}{(erpMothProcess.FPeriod < 10 ? "0" + erpMothProcess.FPeriod : erpMothProcess.FPeriod.ToString())}";
                Context["erpPeriodInfo"] = periodString;
            }
            else
            {
                Context["erpPeriodInfo"] = "无";
            }
        }

        /// <summary>
        /// 检查是否已存在月末成本结转凭证
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> CheckVoucher()
        {
            Ac_Bas_Period_Cache cache = CachePeriod.GetData(LoginUserInfo.Sid);
            if (cache != null)
            {
                return IocManager.Resolve<ICreateVoucherCostService>().ExistCostVoucher(cache.Mapping<Ac_Bas_Period_Dto>());
            }

            // With no cached period the result is false, the same as when no cost voucher exists.
            return new ObjResult<bool>(false);
        }

        /// <summary>
        /// 月末成本结转凭证一键生成（生成的月末凭证 直接过账）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<string>> CreateVoucher()
        {
            Ac_Bas_Period_Cache cache = CachePeriod.GetData(LoginUserInfo.Sid);
            if (cache != null)
            {
                return IocManager.Resolve<ICreateVoucherCostService>().CreateVouchers(cache.Mapping<Ac_Bas_Period_Dto>());
            }

            // With no cached period nothing is created and an empty list is returned.
            return new ObjResult<List<string>>(new List<string>());
        }
    }
}
