/*
 * Reverses cashier enabling. Initialize allows saving only when the cached cashier period is
 * enabled. Process returns true without changes when there is no period or it is not enabled.
 * Otherwise it clears IsEnable on that row, clears the month-end and current cashier flags on
 * every ledger period of the Sid, and then clears the cached cashier period.
 */
using Ac.Business.Core.Bill;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Model.Bill;
using Ac.Model.Cashier;
using Ac.Model.Enum;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;

namespace Ac.Web.Ui.Pages.Cashier.Basic
{
    public class EnableNot : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var cashierData = CacheCashierPeriod.GetData(LoginUserInfo.Sid);
            Context["Limit_Save"] = UserPermission.Limit_CashierEnable_Query && cashierData != null && cashierData.IsEnable;
        }

        /// <summary>
        /// 反启用
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Process()
        {
            // Read from the cache, so it relies on earlier saves having cleared stale entries.
            var cashierPeriod = CacheCashierPeriod.GetData(LoginUserInfo.Sid);
            if (cashierPeriod == null || !cashierPeriod.IsEnable)
            {
                return new ObjResult<bool>(true);
            }
            DbManger.Updateable<Ac_Bas_Cashier_Period_Db>(p => new Ac_Bas_Cashier_Period_Db
            {
                IsEnable = false
            }, p => p.Id == cashierPeriod.Id);
            //取消“期初结转和月末结账标志”
            DbManger.Updateable<Ac_Bas_Period_Db>(p => new Ac_Bas_Period_Db
            {
                IsMonthEndCashier = false,
                IsCurrentCashier = false,
            }, p => p.Sid == LoginUserInfo.Sid);

            // Runs after both updates, so the cache is only cleared once the data has changed.
            CacheManager.InvalidCashierPeriod(LoginUserInfo.Sid);
            return new ObjResult<bool>(true);
        }
    }
}
