/*
 * Reverses account opening for the logged-in user's Sid. Initialize exposes whether the action is
 * offered. Execute rechecks the same permission and opening state, requires the start-month period
 * to still be current, then clears its current flag and drops the cached periods.
 */
using System.Linq;
using Ac.Business.Core.Bill;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Model.Asset;
using Ac.Model.Enum;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;


namespace Ac.Web.Ui.Pages.BasicSet
{
    [NeedLogin]
    public class AccountCloseing : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // The flag needs both the permission and an opened ledger, so it is false whenever
            // Execute's first two checks would fail.
            Context["Limit_IniOpen_Reverse"] = UserPermission.Limit_IniOpen_Reverse && PeriodService.IsAccountOpening(LoginUserInfo.Sid);
        }

        [WebMethod]
        public ObjResult<bool> Execute()
        {
            var sid = LoginUserInfo.Sid;
            if (!UserPermission.Limit_IniOpen_Reverse)
            {
                return new ObjResult<bool>()
                {
                    data = false,
                    message = "没有反开账权限！"
                };
            }
            if (!PeriodService.IsAccountOpening(sid))
            {
                return new ObjResult<bool>()
                {
                    data = false,
                    message = "总账未开账，不能进行反开账操作！"
                };
            }
            // If no start-month period is still current, the current period has already moved past
            // it, so the user is sent to reverse period closings first.
            if (!DbManger.Queryable<Ac_Bas_Period_Db>().Any(p => p.Sid == sid && p.IsStartMonth && p.IsCurrent))
            {
                return new ObjResult<bool>()
                {
                    data = false,
                    message = "已存在结账会计期间，请到总账管理-财务处理中进行反结账后再反开账！"
                };
            }

            // Clearing IsCurrent on the start-month rows is what reverses the opening; the result
            // is the number of rows updated.
            var result = DbManger.Updateable<Ac_Bas_Period_Db>(p => new Ac_Bas_Period_Db() { IsCurrent = false },
                p => p.Sid == sid && p.IsStartMonth);

            if (result > 0)
            {
                // The cache is touched only when a row changed; a count of 0 returns false and
                // leaves the cache as it was.
                CacheManager.InvalidPeriod(sid);
            }

            return new ObjResult<bool>(result > 0);
        }
    }
}
