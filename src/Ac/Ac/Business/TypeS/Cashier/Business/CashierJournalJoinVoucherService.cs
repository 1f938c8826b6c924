/*
 * Lists the voucher lines posted to a cashier account's ledger account, and links or unlinks
 * cashier journal rows and vouchers by writing the journal row's VoucherId. GetList reads the
 * cashier account and loads the non-discarded voucher lines in the date range. It filters them by
 * the set of vouchers that this account's journal rows already reference, then flags vouchers that
 * also touch another active cashier account. JoinVoucher sets the VoucherId of one journal row,
 * and CancelJoinVoucher sets it back to 0 for a batch of rows.
 */
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System;
using System.Linq;
using Ac.Model.CashFlow;
using Ac.Model.Cashier.Bill;
using Ac.Model.Cashier;
using Ac.Business.Core.Extension;
using System.Collections.Generic;

namespace Ac.Business.TypeS.Cashier.Business
{
    /// <summary>
    /// 日记账与凭证勾稽关系
    /// </summary>
    public class CashierJournalJoinVoucherService : ICashierJournalJoinVoucherService
    {
        /// <summary>
        /// 列表: the voucher lines on the cashier account's ledger account in the date range.
        /// VoucherState 0 (未关联) keeps the vouchers no journal row of the account is joined to, unless
        /// ContainJournal carries the joined ones too; 1 (已关联) keeps the joined ones.
        /// </summary>
        public List<CashierJournalJoinVoucherListDto> GetList(CashierJournalJoinVoucherQueryParams par)
        {
            var cashier = DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Where(p => p.Id == par.Caid).First();
            // First yields null for an unknown Caid, so that case returns an empty list instead of
            // throwing.
            if (cashier == null) return new List<CashierJournalJoinVoucherListDto>();
            // Sid is taken from the voucher index rather than from the line, because the DTO's Sid
            // is read from this projected line.
            var rows = DbManger
                .BizDb
                .Queryable<Models.Ac_Bill_Voucher_Index_Db, Models.Ac_Bill_Voucher_Item_Db>((index, item) =>
                    new SqlSugar.JoinQueryInfos(SqlSugar.JoinType.Inner, index.Id == item.Mid))
                .Where((index, item) => item.Aid == cashier.Aid && index.BillDate >= par.DateStart && index.BillDate <= par.DateEnd && index.BillState != Ac.Model.Enum.Bill.BillState.Discard)
                .Select((index, item) => new Models.Ac_Bill_Voucher_Item_Db
                {
                    Id = item.Id,
                    Mid = item.Mid,
                    Sid = index.Sid,
                    Bid = item.Bid,
                    Did = item.Did,
                    Eid = item.Eid,
                    Cid = item.Cid,
                    Rate = item.Rate,
                    BorrowTotal = item.BorrowTotal,
                    LoanTotal = item.LoanTotal,
                    Comment = item.Comment
                }).ToList();
            if (rows.Count == 0) return new List<CashierJournalJoinVoucherListDto>();
            // One voucher can have several lines on the same account, so ids are deduplicated
            // before they go into the IN filters below.
            var voucherIds = rows.Select(p => p.Mid).Distinct().ToArray();
            // Headers are keyed by Id so that each line can find its BillDate and TypeNo; every
            // Mid is present because the rows came from an inner join on the same table.
            var indexes = DbManger.Queryable<Models.Ac_Bill_Voucher_Index_Db>().Where(p => voucherIds.Contains(p.Id)).ToList().ToDictionary(p => p.Id);
            var joined = new HashSet<long>(DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Where(p => p.Caid == par.Caid && voucherIds.Contains(p.VoucherId)).Select(p => p.VoucherId).ToList());
            // A VoucherState other than 0 or 1 leaves every row in place.
            if (par.VoucherState == 1)
            {
                rows = rows.Where(p => joined.Contains(p.Mid)).ToList();
            }
            else if (par.VoucherState == 0 && !par.ContainJournal)
            {
                rows = rows.Where(p => !joined.Contains(p.Mid)).ToList();
            }
            // A voucher joins another journal when one of its other lines is on the account of
            // another cashier account.
            var cashierAids = new HashSet<int>(DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Where(p => p.IsStop == false && p.Aid != cashier.Aid).Select(p => p.Aid).ToList());
            // Other lines are read for all candidate vouchers, including vouchers the state filter
            // above has just removed.
            var otherLines = DbManger.Queryable<Models.Ac_Bill_Voucher_Item_Db>().Where(p => voucherIds.Contains(p.Mid) && p.Aid != cashier.Aid).Select(p => new Models.Ac_Bill_Voucher_Item_Db { Mid = p.Mid, Aid = p.Aid }).ToList();
            // Example: voucher 10 has one line on this account and one on the Aid of another
            // active cashier account, so its rows get IsJoinJournal 1.
            var joinJournal = new HashSet<long>(otherLines.Where(p => cashierAids.Contains(p.Aid)).Select(p => p.Mid));
            // The full name is looked up once, because every row is on the same account.
            var accounts = BaseInfoDisplayService.GetItems(BasType.Atype, cashier.Aid);
            string afullname = accounts.ContainsKey(cashier.Aid) ? accounts[cashier.Aid].FullName : string.Empty;
            // Rows are sorted by date and then by the TypeNo string, so within one date the order
            // is textual.
            var list = rows.Select(p => new CashierJournalJoinVoucherListDto
            {
                Sid = p.Sid,
                BillDate = indexes[p.Mid].BillDate,
                VoucherNoStr = indexes[p.Mid].TypeNo,
                Bid = p.Bid,
                Did = p.Did,
                Eid = p.Eid,
                Afullname = afullname,
                BorrowTotal = p.BorrowTotal,
                LoanTotal = p.LoanTotal,
                Comment = p.Comment,
                VoucherId = p.Mid,
                Cid = p.Cid,
                Rate = p.Rate,
                IsJoinJournal = joinJournal.Contains(p.Mid) ? 1 : 0
            }).OrderBy(p => p.BillDate).ThenBy(p => p.VoucherNoStr).ToList();
            // Names are filled in after the list is built, looked up by each id.
            list.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Btype);
            list.SetFullName(p => p.Did, p => p.Dfullname, BasType.Dtype);
            list.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
            return list;
        }

        /// <summary>
        /// 取消日记账与凭证勾稽
        /// </summary>
        /// <param name="journalId">日记账Id集合</param>
        /// <returns></returns>
        public ObjResult<bool> CancelJoinVoucher(long[] journalId)
        {
            // Returns true when at least one row changed; ids with no match are ignored, and an
            // empty array gives false.
            return new ObjResult<bool>(
                DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>().SetColumns(x => x.VoucherId, 0)
                .Where(p => journalId.Contains(p.Id)).ExecuteCommand() >= 1);
        }

        /// <summary>
        /// 日记账与凭证勾稽
        /// </summary>
        /// <param name="journalId">日记账Id</param>
        /// <param name="voucherId">凭证Id</param>
        /// <returns></returns>
        public ObjResult<bool> JoinVoucher(long journalId, long voucherId)
        {
            // Returns true only when exactly one row changed; nothing checks that voucherId exists
            // or that the row was already joined.
            return new ObjResult<bool>(DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>()
                .SetColumns(x => x.VoucherId, voucherId).Where(p=>p.Id == journalId).ExecuteCommand()==1);
        }

    }
}
