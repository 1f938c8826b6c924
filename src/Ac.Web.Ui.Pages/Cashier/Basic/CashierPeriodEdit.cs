/*
 * Sets the cashier start period for the logged-in Sid. Initialize loads the saved cashier period
 * joined to its ledger period. While none exists or it is not enabled, every period is offered,
 * and a new record defaults to the ledger start period. Once enabled, only its own period is
 * offered and editing is off. Save refuses without permission, when enabled, or without a period,
 * and otherwise replaces the Sid's row with a new disabled one.
 */
using Ac.Business.Core.Bill;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Model.Bill;
using Ac.Model.Cashier;
using Ac.Model.Enum;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Web.Ui.Pages.Cashier.Basic
{
    public class CashierPeriodEdit : Page
    {

        public override void Initialize()
        {
            base.Initialize();

            // The inner join drops a cashier row whose ledger period is missing, which is then
            // treated as no row at all.
            var cashierPeriodDto = DbManger.BizDb.Queryable<Ac_Bas_Cashier_Period_Db, Ac_Bas_Period_Db>
                ((m, b) => new JoinQueryInfos(                    JoinType.Inner, m.PeriodId == b.Id))
                .Where(m => m.Sid == LoginUserInfo.Sid)
                .Select((m, b) => new Ac_Bas_Cashier_Period_Dto
                {
                    Id = m.Id,
                    IsEnable = m.IsEnable,
                    PeriodId = b.Id,
                    FYear = b.FYear,
                    FMonth = b.FMonth,
                }).First();
            if (cashierPeriodDto == null || !cashierPeriodDto.IsEnable)
            {
                // Only filled when no cashier row exists. CustomError.Check stops the page if no
                // ledger start period is set.
                Ac_Bas_Period_Dto ac_Bas_Period_Dto = null;
                if (cashierPeriodDto == null)
                {
                    cashierPeriodDto = new Ac_Bas_Cashier_Period_Dto();
                    ac_Bas_Period_Dto = PeriodService.GetStartUsingPeroidInfo(LoginUserInfo.Sid);
                    CustomError.Check(ac_Bas_Period_Dto == null, "请先设置总账期间!");
                }
                // Sorted in memory by year, then month. id is the year followed by a two-digit
                // month, so month 3 becomes "03", and text is the period Id.
                var enablePeriodList = DbManger.Queryable<Ac_Bas_Period_Db>()
                    .Select(p => new Ac_Bas_Period_Db { Id = p.Id, FYear = p.FYear, FMonth = p.FMonth })
                    .ToList()
                    .OrderBy(p => p.FYear)
                    .ThenBy(p => p.FMonth)
                    .Select(p => new { id = $"{p.FYear }{ p.FMonth.ToString().PadLeft(2, '0') }", text = p.Id })
                    .ToList();
                Context["periodSource"] = enablePeriodList;
                // A new record has PeriodId 0, so it takes the ledger start period found above.
                if (cashierPeriodDto.PeriodId == 0)
                {
                    cashierPeriodDto.PeriodId = ac_Bas_Period_Dto.Id;
                }
            }
            else
            {
                Context["periodSource"] = new List<object>() { new { id = $"{cashierPeriodDto.FYear }{ cashierPeriodDto.FMonth.ToString().PadLeft(2, '0') }", text = cashierPeriodDto.PeriodId } };
            }
          
            Context["obj"] = cashierPeriodDto;
            // Editing needs both a not-yet-enabled period and update permission.
            Context["canModify"] = !cashierPeriodDto.IsEnable && UserPermission.Limit_CashierPeriod_Update;          
        }


        [WebMethod]
        public ObjResult<bool> Save(Ac_Bas_Cashier_Period_Dto par)
        {
            if (!UserPermission.Limit_CashierPeriod_Update)
            {
                return ObjResult<bool>.Error("没有修改权限");
            }
            // Any enabled row for this Sid blocks the change.
            if (DbManger.BizDb.Queryable<Ac_Bas_Cashier_Period_Db>().Where(m => m.Sid == LoginUserInfo.Sid && m.IsEnable).Any())
            {
                return ObjResult<bool>.Error("出纳期间已启用，不能修改");
            }
            if (par.PeriodId <= 0)
            {
                return ObjResult<bool>.Error("启用期间信息为空");
            }
            var periodDb = ObjectMapper.Mapping<Ac_Bas_Cashier_Period_Db>(par);
            // Deleting before inserting leaves a single row per Sid. Each save gets a new Id and
            // IsEnable false, so this method never enables anything.
            DbManger.Deleteable<Ac_Bas_Cashier_Period_Db>(p => p.Sid == LoginUserInfo.Sid);
            periodDb.Sid = LoginUserInfo.Sid;
            periodDb.IsEnable = false;
            periodDb.Id = IdTools.NextId();
            DbManger.Insertable<Ac_Bas_Cashier_Period_Db>(periodDb);            
            // Clears the cached cashier period for this Sid, which the Enable pages read via
            // CacheCashierPeriod.
            CacheManager.InvalidCashierPeriod(LoginUserInfo.Sid);
            return new ObjResult<bool>(true);
        }
    }
}
