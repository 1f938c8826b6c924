/*
 * Prepares the annual closing page for account set 2 and passes the closing request to a resolved
 * service. Initialize fills the page context with a permission flag and two period lists. Each
 * list is keyed by year plus two-digit month and sorted newest first. The cashier defaults are set
 * before the cashier helper runs, so that helper can override them or fall back to one blank item
 * with the cashier selector hidden. Processing is an Ajax method that hands its parameters to the
 * service.
 */
using System.Collections.Generic;
using System.Linq;
using Ac.Model.QueryParams.BaseInfo;
using Ac.IBusiness.BasicSet;
using Ac.Business.Core.Bill;
using Models;
using Ac.Model.Cashier;
using Ac.Core.Cache;

namespace Ac.Web.Ui.Pages.BasicSet
{
    public class AnnualValance : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            // The ShowCashier and CashierSelectIndex defaults below must be set before
            // SetCashierPeriodInfo runs, since it may replace both.
            base.Initialize();
            //使用基础设置 - 账簿权限设置 - 年结
            this.Context["Limit_Sys_AnnualValance"] = System.UserPermission.Limit_Sys_AnnualValance && PeriodService.IsAccountOpening(2);
            //是否显示出纳会计期间
            this.Context["ShowCashier"] = true;
            //初始化会计期间下拉框控件默认选择项位置
            this.Context["CashierSelectIndex"] = 0;
            //得到出纳会计期间
            SetCashierPeriodInfo(2);
            //得到会计期间
            SetAcPeriodInfo(2);
        }
        /// <summary>
        /// 得到智能账期间
        /// </summary>
        private void SetAcPeriodInfo(int sid)
        {
            // Keeps periods that are month-end or current, excludes the start month, and loads
            // only year, month and begin date.
            var data = System.DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == sid && (p.IsMonthEnd||p.IsCurrent) && p.IsStartMonth == false).
                 Select(p => new Ac_Bas_Period_Db() { FYear = p.FYear,FMonth=p.FMonth,FbeginData=p.FbeginData }).ToList();
            if (data.Count > 0)
            {
                // Sorts newest first; the key joins the year with a zero-padded month, so 2023 and
                // 5 give "202305", and the value is the begin date as yyyy-MM-dd.
                var lst = data.OrderByDescending(p => p.FYear).ThenByDescending(p => p.FMonth)
                    .Select(p => new PeriodItem<string, string>((p.FYear+ p.FMonth.ToString().PadLeft(2, '0')), p.FbeginData.Format("yyyy-MM-dd"))).ToList();
                this.Context["AcPeriodSource"] = lst;
            }
            else
            {
                // With no matching period, the list still holds one blank item so the dropdown has
                // a source.
                this.Context["AcPeriodSource"] = new List<object>() { new PeriodItem<string, string>("", "") };
            }
        }
        /// <summary>
        /// 设置出纳会计期间
        /// </summary>
        private void SetCashierPeriodInfo(int sid)
        {
            var UseCashier = CacheFinancialParameterSetting.Data.UseCashier;
            // Each of the three checks below falls back to a blank list and hides the cashier
            // selector.
            if (!UseCashier)
            {
                CashierPeriodSet();
                return;
            }
            Ac_Bas_Cashier_Period_Dto cashierUserPeriod = CacheCashierPeriod.GetData(sid);
            if (cashierUserPeriod == null)
            {
                CashierPeriodSet();
                return;
            }
            var acPeriod = CacheCashierCurrentPeriod.GetData(sid);
            if (acPeriod == null)
            {
                CashierPeriodSet();
                return;
            }
            // Takes every period from the cashier start onward: the same year from its month, or
            // any later year.
            var data = System.DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid==sid && ((p.FYear == cashierUserPeriod.FYear && p.FMonth >= cashierUserPeriod.FMonth) || (p.FYear > cashierUserPeriod.FYear))).
                Select(p=>new Ac_Bas_Period_Db() {  FYear=p.FYear,FMonth=p.FMonth}).ToList();
            data = data.OrderByDescending(p => p.FYear).ThenByDescending(p => p.FMonth).ToList();
            // Finds the current cashier period's position in the descending list; if it is absent,
            // the index stays at the default 0.
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].FYear == acPeriod.FYear && data[i].FMonth == acPeriod.FMonth)
                {
                    this.Context["CashierSelectIndex"] = i;
                    break;
                }
            }
            // The display text is the year and the unpadded month, such as "2023,5", under the key
            // "202305".
            List<PeriodItem<string, string>> lst = data.Select(p => new PeriodItem<string, string>((p.FYear  + p.FMonth.ToString().PadLeft(2, '0')), string.Format("{0},{1}", p.FYear,p.FMonth))).ToList();
            this.Context["CashierPeriodSource"] = lst;
        }

        private void CashierPeriodSet()
        {
            this.Context["CashierPeriodSource"] = new List<object>() { new PeriodItem<string, string>("", "") };
            this.Context["ShowCashier"] = false;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> Processing(AnnualValanceParsms par)
        {
            // Resolves the service on each call and returns its result unchanged.
            var service = System.IocManager.Resolve<IAnnualValanceService>();
            return service.Processing(par);
        }
    }
}
