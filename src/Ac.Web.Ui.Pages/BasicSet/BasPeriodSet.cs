/*
 * Sets up and maintains one tenant's accounting periods, keyed by the logged-in user's Sid.
 * Initialize fills the page context with a year dropdown, default start year and month, and
 * whether editing is allowed. Save either replaces the whole period set, re-pointing the cashier
 * period inside a transaction, or appends only new years, depending on
 * PeriodService.IsAccountOpening(2). GetList returns stored periods with a day count, and a
 * successful Save refreshes the session's HasPeriod flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Web;
using Models;

using Ac.Web.Core;
using Ac.Model.Enum;

using Ac.Model.Cashier;
namespace Ac.Web.Ui.Pages.BasicSet
{
    using Ac.Business.Core.Bill;
    using Ac.Core.Cache;
    using Ac.Core.Session;
    using Ac.Model;
    using Ac.Model.BasicSet;
    using Galbenia.Web.Script;

    [NeedLogin]
    public class BasPeriodSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            int sid = LoginUserInfo.Sid;
            Context["Limit_PeriodSet_Update"] = UserPermission.Limit_PeriodSet_Update;
            // Distinct fiscal years for this Sid, sorted next so the dropdown lists them in
            // ascending order.
            short[] FYears = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == sid).GroupBy(p => p.FYear).Select(p => p.FYear).ToArray();
            Array.Sort(FYears);
            var IsCurrentIAcPbpeirod = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == sid && p.IsCurrent).First();
            var IsStartMonthAcPbpeirod = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == sid && p.IsStartMonth).First();
            string listItems = string.Empty;
            if (FYears.Length > 0)
            {
                foreach (var item in FYears)
                {
                    // Each year becomes a "value=text" pair with a leading comma, so years Y1 and
                    // Y2 give ",Y1=Y1,Y2=Y2".
                    listItems += string.Format(",{0}={1}", item, item);
                }
                // Drops the leading comma, leaving "Y1=Y1,Y2=Y2".
                listItems = listItems.Substring(1);
            }
            else
            {
                // With no stored periods, the current calendar year is the only choice.
                listItems = string.Format("{0}={1}", DateTime.Now.Year, DateTime.Now.Year);
            }
            Context["listItems"] = listItems;
            // Defaults come from the start-month period, or the current date when none is flagged.
            Context["YearValue"] = IsStartMonthAcPbpeirod?.FYear ?? DateTime.Now.Year;
            Context["MonthValue"] = IsStartMonthAcPbpeirod?.FMonth ?? DateTime.Now.Month;
            // Editing is only possible while no period is current, and then only with update
            // permission.
            if (IsCurrentIAcPbpeirod == null)
            {
                Context["IsEnabled"] = UserPermission.Limit_PeriodSet_Update;
                return;
            }
            Context["IsEnabled"] = false;
        }

        [WebMethod]
        public ObjResult<bool> Save(BasPeriodSetEditDto par)
        {
            int sid = LoginUserInfo.Sid;
            var periodList = ObjectMapper.MappingList<Ac_Bas_Period_Db>(par.Details);
            // Every detail gets a fresh Id and this Sid, and only the row matching par.FYear and
            // par.FMonth is marked as the start month.
            periodList.Fill(x =>
            {
                x.Id = IdTools.NextId();
                x.Sid = sid;
                x.IsStartMonth = false;
                if (x.FYear == par.FYear && x.FMonth == par.FMonth)
                {
                    x.IsStartMonth = true;
                }
            });
            try
            {
                // This branch rebuilds the whole period set inside one transaction.
                if (PeriodService.IsAccountOpening(2) == false)
                {
                    DbManger.BizDb.Ado.BeginTran();
                    //出纳修改会计期间同步出纳期间
                    var cashierStartPeriod = DbManger.BizDb
                    .Queryable<Ac_Bas_Period_Db, Ac_Bas_Cashier_Period_Db>((a, b) => a.Id == b.PeriodId).Where((a, b) => a.Sid == sid).Select((a, b) => new Ac_Bas_Period_Db()
                    {
                        Id = b.Id,
                        FYear = a.FYear,
                        FMonth = a.FMonth
                    }).First();
                    if (cashierStartPeriod != null)
                    {
                        // First throws if the new list has no row for the cashier's year and
                        // month. The catch below then rolls back and reports the error.
                        var FirstPeriod = periodList.First(p => p.FYear == cashierStartPeriod.FYear && p.FMonth == cashierStartPeriod.FMonth);
                        var FirstPeriodId = FirstPeriod.Id;
                        // The cashier period is re-pointed at the new row's Id because the old
                        // period rows are replaced.
                        DbManger.Updateable<Ac_Bas_Cashier_Period_Db>().SetColumns(p => p.PeriodId == FirstPeriodId).Where(p => p.Id == cashierStartPeriod.Id).ExecuteCommand(); ;
                        // Clears the cached cashier period so later reads see the new link.
                        CacheManager.InvalidCashierPeriod(sid);
                    }

                    DbManger.Deleteable<Ac_Bas_Period_Db>(p => p.Sid == sid);
                    DbManger.InsertableList(periodList);

                    DbManger.BizDb.Ado.CommitTran();
                }
                else
                {
                    // In this branch existing years stay untouched, and only years absent from the
                    // database are inserted.
                    short[] parFYears = par.Details.GroupBy(p => p.FYear).Select(k => k.Key).ToArray();
                    short[] dbFYears = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == sid).GroupBy(p => p.FYear).Select(p => p.FYear).ToArray();
                    var insertYear = parFYears.Except(dbFYears);
                    // Inserted rows are ordered by year, then month.
                    periodList = periodList.Where(p => insertYear.Contains(p.FYear)).OrderBy(p => p.FYear).ThenBy(p => p.FMonth).ToList();
                    DbManger.InsertableList(periodList);
                }
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                // The caller gets false plus the exception text, and the session is not updated.
                return new ObjResult<bool>(false) { message = string.Format("保存失败：{0}", ex.Message) };
            }
            // Runs only after a successful save.
            UpdateSession();
            return new ObjResult<bool>(true);

        }

        [WebMethod]
        public ObjResult<List<Ac_Bas_Period_Dto>> GetList()
        {
            var FYears = PeriodService.GetList(LoginUserInfo.Sid);
            // Day counts both ends, so a period running from the 1st to the 31st gives 30 + 1 =
            // 31.
            FYears.Fill(x => { x.Day = (x.FEndData - x.FbeginData).Days + 1; });
            return new ObjResult<List<Ac_Bas_Period_Dto>>(FYears);

        }
        private void UpdateSession()
        {
            SessionTools.SetValue("HasPeriod", PeriodService.HasPeriodInfo(2));
        }

    }
}
