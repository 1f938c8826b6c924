/*
 * Lists the cash journal rows and voucher lines of one cashier account over a date range, and
 * marks them as checked against each other or clears that mark. A journal row keeps its check
 * state and date in its own columns, while a voucher line counts as checked when a row for it
 * exists in Ac_Bill_Voucher_Cashier. AutoCheck and HandCheck collect ids and pass them to
 * CheckDbProcess, which writes both kinds of mark. CancelCheck and CancelAllCheck go through
 * CancleCheckDbProcess to clear them. Both list queries use the same date-range filter, skip the
 * Cid filter when it is 9999, and leave out checked rows unless IncludeCheckBill is set.
 */
#region using

using System;
using System.Linq;
using System.Collections.Generic;
using Tallenex.Model;
using Models;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Business.Core.Extension;



#endregion

namespace Tallenex.Business.TypeS.Cashier.Business
{
    public partial class CashierAccountiTeconciliationItemService: ICashierAccountiTeconciliationItemService
    {

        /// <summary>
        /// Writes a check mark with a given state on journal rows and voucher lines; either list
        /// may be empty, and an empty list is skipped.
        /// </summary>
        private void CheckDbProcess(List<long> listJournalUpdate, List<long> listVouceherUpdate, int checkType)
        {
            // The time of day is dropped, so every row marked by one call gets today's date at
            // midnight.
            DateTime dateId = DateTime.Now;
            DateTime dt = new DateTime(dateId.Year, dateId.Month, dateId.Day);
            if (listJournalUpdate.Any())
            {
                // The journal's check state and date are updated in place, whatever state those
                // rows had before.
                DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>().SetColumns(p => p.CashierCheckState == checkType).SetColumns(p => p.CashierCheckDate == dt).Where(p => listJournalUpdate.Contains(p.Id)).ExecuteCommand();
            }
            if (listVouceherUpdate.Any())
            {
                // A voucher line is marked by adding a row that points at it, so GetVoucherList's
                // left join then finds it checked. Each row gets a new id from IdTools.NextId.
                List<Ac_Bill_Voucher_Cashier_Db> listInsert = new List<Ac_Bill_Voucher_Cashier_Db>(listVouceherUpdate.Count);
                foreach (long voucherId in listVouceherUpdate)
                {
                    listInsert.Add(new Ac_Bill_Voucher_Cashier_Db()
                    {
                        Id = IdTools.NextId(),
                        VoucherItemId = voucherId,
                        CashierCheckDate = dt,
                        CashierCheckState = checkType
                    });
                }
                DbManger.InsertableList(listInsert);
            }
        }

        /// <summary>
        /// Clears the marks of the given ids and returns an error when none of them was checked.
        /// </summary>
        public ObjResult<bool> CancelCheck(long[] journaIds, long[] voucherItemIds)
        {
            return CancleCheckDbProcess(journaIds, voucherItemIds, true);
        }


        /// <summary>
        /// 查询现金日记账列表
        /// </summary>
        public List<CashierAccountiTeconciliationItemJournaDto> GetJournaList(CashierAccountiTeconciliationItemQueryParams par)
        {
            // The left join keeps journal rows that have no voucher; for those, the voucher fields
            // come back empty.
            List<CashierAccountiTeconciliationItemJournaDto> list =
                DbManger
                    .Queryable<Ac_Bill_Cashier_Journal_Db>()
                    .LeftJoin<Ac_Bill_Voucher_Index_Db>((m, voucher) => m.VoucherId == voucher.Id)
                    .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd)
                    .WhereIF(par.Cid != 9999, m => m.Cid == par.Cid)
                    .WhereIF(!par.IncludeCheckBill, m => m.CashierCheckState == 0)
                    .Select((m, voucher) => new CashierAccountiTeconciliationItemJournaDto
                    {
                        Id = m.Id,
                        CashierCheckState = m.CashierCheckState,
                        BusinessDate = m.BusinessDate,
                        Remark = m.Remark,
                        BorrowTotalY = m.BorrowTotalY,
                        LoanTotalY = m.LoanTotalY,
                        Cid = m.Cid,
                        Rate = m.Rate,
                        CashierCheckDate = m.CashierCheckDate,
                        BorrowTotal = m.BorrowTotal,
                        LoanTotal = m.LoanTotal,
                        Aid = m.Aid,
                        Bid = m.Bid,
                        Eid = m.Eid,
                        Did = m.Did,
                        SettlementType = m.SettlementType,
                        SettlementNo = m.SettlementNo,
                        SettlementDate = m.SettlementDate,
                        Comment = m.Comment,
                        VoucherNo = voucher.VoucherNo,
                        VoucherType = voucher.Type
                    }).ToList();
            // Returns early so that the formatting and name lookups do no work on an empty result.
            if (list.Count == 0) return list;
            // Prefixes indexed by the voucher's Type value, with index 0 empty.
            string[] VoucherType = {"", "记", "收", "付", "转"};
            list.ForEach(x =>
            {
                // Only rows with a voucher number get a label. For example, Type 2 and number 15
                // give "收_15".
                if (x.VoucherNo > 0) x.VoucherNoStr = $"{VoucherType[(int)x.VoucherType]}_{x.VoucherNo}";
                if (x.CashierCheckDate != null) x.CashierCheckDateStr = x.CashierCheckDate.Value.Format("yyyy-MM-dd");
                if (x.SettlementDate != null) x.SettlementDateStr = x.SettlementDate.Value.Format("yyyy-MM-dd");
            });
       
            // Fills each *fullname property from the matching id, using the BasType given for that
            // id.
            list.SetFullName(p => p.Aid, p => p.Afullname, BasType.Atype);
            list.SetFullName(p => p.Did, p => p.Dfullname, BasType.Dtype);
            list.SetFullName(p => p.Eid, p => p.Efullname, BasType.Empl);
            list.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Business);
            // The result is sorted in memory by business date after the names are filled.
            return list.OrderBy(p => p.BusinessDate).ToList();
        }

        /// <summary>
        /// 查询凭证列表: the voucher lines of the cashier account's ledger account (par.Aid when the
        /// page sends one), in the date range, with their check state against the journal.
        /// </summary>
        public List<CashierAccountiTeconciliationItemVoucherDto> GetVoucherList(CashierAccountiTeconciliationItemQueryParams par)
        {
            // When the page sends no Aid, the account's Aid is read from the cashier account row
            // whose Id is par.Caid.
            int aid = par.Aid > 0 ? par.Aid : DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Where(p => p.Id == par.Caid).Select(p => p.Aid).First();
            // BorrowTotalY or LoanTotalY takes the line's Total only on the side whose amount is
            // nonzero. A line with no check row reads as state 0, and its check date is formatted
            // by SQL Server style 23 as yyyy-mm-dd. Discarded bills are left out. The Cid and
            // unchecked-only conditions are added to the text only when they apply, while @Cid is
            // always passed as a parameter.
            string sql = $@"SELECT b.Id, a.BillDate, a.VoucherNo, a.Type, b.Comment AS Remark, a.Comment, b.Cid, b.Rate, b.BorrowTotal, b.LoanTotal,
                CASE WHEN b.BorrowTotal <> 0 THEN b.Total ELSE 0 END AS BorrowTotalY, CASE WHEN b.LoanTotal <> 0 THEN b.Total ELSE 0 END AS LoanTotalY,
                b.Bid, b.Did, b.Eid, ISNULL(c.CashierCheckState, 0) AS CashierCheckState, CONVERT(varchar(10), c.CashierCheckDate, 23) AS CashierCheckDate
                FROM Ac_Bill_Voucher_Index a
                INNER JOIN Ac_Bill_Voucher_Item b ON a.Id = b.Mid
                LEFT JOIN Ac_Bill_Voucher_Cashier c ON c.VoucherItemId = b.Id
                WHERE b.Aid = @Aid AND a.BillDate >= @DateStart AND a.BillDate <= @DateEnd AND a.BillState <> @Discard
                {(par.Cid != 9999 ? " AND b.Cid = @Cid" : string.Empty)}{(par.IncludeCheckBill ? string.Empty : " AND c.Id IS NULL")}
                ORDER BY a.BillDate, a.VoucherNo";
            var list = DbManger.Ado.SqlQuery<CashierAccountiTeconciliationItemVoucherDto>(sql, new { Aid = aid, DateStart = par.DateStart, DateEnd = par.DateEnd, Discard = (int)Ac.Model.Enum.Bill.BillState.Discard, Cid = par.Cid });
            if (list.Count == 0) return list;
            string[] VoucherType = { "", "记", "收", "付", "转" };
            // Builds the same Type_number label as GetJournaList, but here for every line, with no
            // VoucherNo > 0 test.
            list.ForEach(x => x.VoucherNoStr = $"{VoucherType[(int)x.Type]}_{x.VoucherNo}");
            list.SetFullName(p => p.Did, p => p.Dfullname, BasType.Dtype);
            list.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
            list.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Btype);
            return list;
        }

        /// <summary>
        /// 自动勾对: in date order each unchecked journal row takes the first unchecked voucher line
        /// of the same currency with the same debit and credit amounts.
        /// </summary>
        public ObjResult<bool> AutoCheck(CashierAccountiTeconciliationItemQueryParams par)
        {
            // Candidates are the unchecked journal rows in the range. They are sorted in memory by
            // business date and then by creation time, so earlier rows pick vouchers first.
            var journals = DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>()
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd && m.CashierCheckState == (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != 9999, m => m.Cid == par.Cid)
                .ToList()
                .OrderBy(p => p.BusinessDate).ThenBy(p => p.CreateDate).ToList();
            // The voucher query runs on a mapped copy of the parameters with IncludeCheckBill
            // false, so only voucher lines without a check row are candidates.
            var uncheckedPar = par.Mapping<CashierAccountiTeconciliationItemQueryParams>();
            uncheckedPar.IncludeCheckBill = false;
            var vouchers = GetVoucherList(uncheckedPar);
            List<long> listJournalUpdate = new List<long>();
            List<long> listVoucherUpdate = new List<long>();
            foreach (var journal in journals)
            {
                // Lines whose debit and credit are both zero are skipped, so a zero-amount journal
                // row never matches. Among the rest, the first line in BillDate and VoucherNo
                // order with an equal Cid, debit and credit is taken.
                var voucher = vouchers.FirstOrDefault(v => v.Cid == journal.Cid && (v.BorrowTotal != 0 || v.LoanTotal != 0)
                    && v.BorrowTotal == journal.BorrowTotal && v.LoanTotal == journal.LoanTotal);
                if (voucher == null) continue;
                listJournalUpdate.Add(journal.Id);
                listVoucherUpdate.Add(voucher.Id);
                // Removing the matched line lets each voucher line pair with at most one journal
                // row. For example, two journal rows with a debit of 100 and two voucher lines
                // with a debit of 100 give V1 to the first row and V2 to the second.
                vouchers.Remove(voucher);
            }
            // When no pair is found, nothing is written and an error result is returned.
            if (listJournalUpdate.Count == 0)
            {
                return ObjResult<bool>.Error("未找到满足自动勾对条件的数据");
            }
            CheckDbProcess(listJournalUpdate, listVoucherUpdate, (int)AccountCheckState.AutoCheck);
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 手工勾对: checks the given journal rows and voucher lines that are not checked yet.
        /// </summary>
        public ObjResult<bool> HandCheck(long[] journaIds, long[] voucherItemIds)
        {
            // Null arrays are treated as empty, so either side may be checked on its own.
            journaIds = journaIds ?? new long[0];
            voucherItemIds = voucherItemIds ?? new long[0];
            // Only journal ids that are still unchecked in the database are kept, so rows that are
            // already checked keep their state and date.
            List<long> listJournalUpdate = journaIds.Length == 0 ? new List<long>() : DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>()
                .Where(m => journaIds.Contains(m.Id) && m.CashierCheckState == (int)AccountCheckState.Uncheck).Select(m => m.Id).ToList();
            // Voucher lines that already have a check row are found here, so that no second row is
            // inserted for them.
            List<long> checkedVoucherIds = voucherItemIds.Length == 0 ? new List<long>() : DbManger.Queryable<Ac_Bill_Voucher_Cashier_Db>()
                .Where(m => voucherItemIds.Contains(m.VoucherItemId)).Select(m => m.VoucherItemId).ToList();
            // Duplicates are removed before the subtraction. For example, passing [5, 5, 7] when 7
            // is already checked leaves [5].
            List<long> listVoucherUpdate = voucherItemIds.Distinct().Except(checkedVoucherIds).ToList();
            if (listJournalUpdate.Count == 0 && listVoucherUpdate.Count == 0)
            {
                return ObjResult<bool>.Error("未找到满足勾对条件的数据");
            }
            // Manual marks get the Check state, which keeps them apart from AutoCheck's state.
            CheckDbProcess(listJournalUpdate, listVoucherUpdate, (int)AccountCheckState.Check);
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 取消全部勾对: the checked journal rows and voucher lines of the query's account and range.
        /// </summary>
        public ObjResult<bool> CancelAllCheck(CashierAccountiTeconciliationItemQueryParams par)
        {
            // Any state above Uncheck counts as checked, so both manual and automatic marks are
            // cleared.
            long[] journaIds = DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>()
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd && m.CashierCheckState > (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != 9999, m => m.Cid == par.Cid)
                .Select(m => m.Id).ToList().ToArray();
            // With IncludeCheckBill set on the mapped parameters, the voucher list includes
            // checked lines, and only those whose state is above Uncheck are kept.
            var allPar = par.Mapping<CashierAccountiTeconciliationItemQueryParams>();
            allPar.IncludeCheckBill = true;
            long[] voucherItemIds = GetVoucherList(allPar).Where(p => p.CashierCheckState > (int)AccountCheckState.Uncheck).Select(p => p.Id).Distinct().ToArray();
            return CancleCheckDbProcess(journaIds, voucherItemIds, true);
        }

        /// <summary>
        /// Resets the journal rows to unchecked and removes the check rows of the voucher lines;
        /// with errorIfNone, an error is returned when nothing was checked.
        /// </summary>
        private ObjResult<bool> CancleCheckDbProcess(long[] journaIds, long[] voucherItemIds, bool errorIfNone)
        {
            // Adds up the journal rows updated and the check rows deleted, so the result is an
            // error only when both counts are zero.
            int count = 0;
            if (journaIds != null && journaIds.Length != 0)
            {
                // Only rows that are still checked are updated, so ids that are already unchecked
                // add nothing to the count.
                count += DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>()
                    .SetColumns(m => new Ac_Bill_Cashier_Journal_Db
                    {
                        CashierCheckState = (int)AccountCheckState.Uncheck,
                        CashierCheckDate = null
                    })
                    .Where(m => journaIds.Contains(m.Id) && m.CashierCheckState > (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            if (voucherItemIds != null && voucherItemIds.Length != 0)
            {
                // Deleting a line's check row makes it unchecked again, because a line with no
                // check row reads as state 0.
                count += DbManger.Deleteable<Ac_Bill_Voucher_Cashier_Db>().Where(p => voucherItemIds.Contains(p.VoucherItemId)).ExecuteCommand();
            }
            if (errorIfNone && count == 0)
            {
                return ObjResult<bool>.Error("未找到满足取消勾对条件的数据");
            }
            return new ObjResult<bool>(true);
        }
    }
}
