/*
 * Edits bank statement rows stored as Ac_Bill_Cashier_Account_Db. Delete removes rows only when
 * their business date is on or after the start of the cashier period. CashierJournalUsing turns
 * matching rows that have no journal entry yet into cashier journal entries inside one
 * transaction, and writes each new entry's id back onto its source row. Both methods use a period
 * start date as the lower bound, so rows from earlier periods are left untouched.
 */
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Bill;
using Ac.Model.QueryParams.Cashier;
using System;
using System.Data;
using System.Linq;
using System.Web;
using Ac.Core.Cache;
using SqlSugar;
using Ac.Model;
using Ac.Business.Core.Bill;
using Tallenex.Common.Cashier.Enum;

namespace Ac.Business.TypeS.Cashier.Business
{
    public class CashierAccountBillEditService : ICashierAccountBillEditService
    {
        public ObjResult<bool> Delete(long[] id)
        {
            var cashierCurrentPeriod = CacheCashierCurrentPeriod.GetData(2);


            // Prefers the current period's begin date and falls back to the period cache; if
            // neither has one, nothing is deleted and an error is returned.
            var startDate = cashierCurrentPeriod?.FbeginData ?? CacheCashierPeriod.GetData(2)?.FbeginData;
            if (startDate == null)
            {
                return ObjResult<bool>.Error("出纳期间未设置");
            }

            // The delete itself filters out rows dated before startDate, so result counts only the
            // rows actually removed.
            int result = DbManger.Deleteable<Ac_Bill_Cashier_Account_Db>(p => id.Contains(p.Id) && p.BusinessDate>= startDate.Value);

            // If all requested ids were removed the result is plain success, if only some were
            // removed it is success with a message naming startDate, and if none were removed it
            // is false. Example: for ids {1,2,3} where 3 predates startDate, 2 rows are deleted
            // and the partial branch runs. A repeated id also makes id.Length exceed result.
            if (id.Length == result)
            {
                return new ObjResult<bool>(true);
            }
            else
            {
                if (result > 0)
                {
                    return new ObjResult<bool>(true) { message = $"部分删除成功，部分银行对账单业务日期<当前出纳期间的{startDate.Value}，不允许删除！" };
                }
                else
                {
                    return new ObjResult<bool>(false);
                }
            }
        }

        /// <summary>
        /// 银行对账单生成日记账: the statement rows of the query, dated in the current cashier period
        /// and not yet taken into the journal, become journal entries of the same account (the
        /// bank's credit is the journal's debit); each statement row keeps its entry's id in JournalId.
        /// </summary>
        public ObjResult<bool> CashierJournalUsing(CashierAccountBillListQueryParams par)
        {
            DateTime startDate = PeriodService.CurrentCashierStartDate();
            // JournalId == 0 excludes rows already turned into journal entries, so a second run
            // does not post a row twice; Cid 9999 and the -1 values switch their filters off.
            var bills = DbManger.Queryable<Ac_Bill_Cashier_Account_Db>()
                .Where(p => p.Caid == par.Caid && p.BusinessDate >= par.DateStart && p.BusinessDate <= par.DateEnd && p.BusinessDate >= startDate && p.JournalId == 0)
                .WhereIF(par.SourceType != -1, p => p.SourceType == par.SourceType)
                .WhereIF(par.Cid != 9999, p => p.Cid == par.Cid)
                .WhereIF(par.SettlementType != -1, p => p.SettlementType == par.SettlementType)
                .WhereIF(!par.SettlementNo.IsNullOrWhiteSpace(), p => p.SettlementNo.Contains(par.SettlementNo))
                .WhereIF(!par.Comment.IsNullOrWhiteSpace(), p => p.Comment.Contains(par.Comment))
                .ToList();
            if (bills.Count == 0)
            {
                return ObjResult<bool>.Error("没有满足生成日记账的银行对账单！");
            }
            int userId = LoginUserInfo.UserID;
            // Every entry created in this call shares this one Mid.
            long mid = IdTools.NextId();
            // Debit and credit swap sides here: the statement's LoanTotal becomes the journal's
            // BorrowTotal and the reverse, and the Y columns swap the same way.
            var journals = bills.Select(b => new Ac_Bill_Cashier_Journal_Db
            {
                Mid = mid,
                Sid = b.Sid,
                Caid = b.Caid,
                Cid = b.Cid,
                Rate = b.Rate,
                BusinessDate = b.BusinessDate,
                Bid = b.Bid,
                Eid = b.Eid,
                SettlementType = b.SettlementType,
                SettlementNo = b.SettlementNo ?? string.Empty,
                BorrowTotal = b.LoanTotal,
                LoanTotal = b.BorrowTotal,
                BorrowTotalY = b.LoanTotalY,
                LoanTotalY = b.BorrowTotalY,
                Remark = b.Comment ?? string.Empty,
                Comment = string.Empty,
                SourceType = (int)JournalSourceType.AccountBill,
                CreateId = userId
            }).ToList().AddFill();
            try
            {
                // The insert and every JournalId update commit together; any exception rolls all
                // of them back and returns the exception message.
                DbManger.BizDb.Ado.BeginTran();
                DbManger.InsertableList(journals);
                // Bills and journals are paired by position, so journals must keep the order of
                // bills for each JournalId to land on its own statement row.
                for (int i = 0; i < bills.Count; i++)
                {
                    long billId = bills[i].Id;
                    long journalId = journals[i].Id;
                    DbManger.Updateable<Ac_Bill_Cashier_Account_Db>().SetColumns(p => p.JournalId == journalId).Where(p => p.Id == billId).ExecuteCommand();
                }
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "银行对账单生成日记账失败");
                DbManger.BizDb.Ado.RollbackTran();
                return ObjResult<bool>.Error(ex.Message);
            }
            return new ObjResult<bool>(true);
        }
    }
}
