/*
 * Serves a cashier bank-reconciliation screen. It reads two sides of an account: cashier journal
 * entries and bank statement entries. Each side is built from a bill table plus the bank-init item
 * table, split by DataType. GetJournaList and GetBankList merge the two sources of one side, order
 * them by BusinessDate then CreateDate, and add display strings and names. AutoCheck pairs
 * unchecked journal rows with unchecked bank rows by amount and by optional date, settlement-type
 * and settlement-number rules, then writes the paired ids through CheckDbProcess. HandCheck,
 * CancelCheck and CancelAllCheck change AccountCheckState directly by id lists or by query range,
 * and every write stamps AccountCheckDate with today's date at midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Linq.Expressions;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Ac.Business.Core.Extension;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;

namespace Tallenex.Business.TypeS.Cashier.Business
{
    /// <summary>
    /// Holds no state of its own, so each public method runs its own queries and updates through
    /// DbManger and the methods can be called in any order. Rows from the init item table carry
    /// BillSource Local and rows from the bill tables carry BillSource Bill. That value later
    /// decides which table a matched id is written back to.
    /// </summary>
    public class CashierBankReconciliationListService : ICashierBankReconciliationListService
    {
        /// <summary>
        /// Returns the journal side for account Caid with BusinessDate within DateStart..DateEnd
        /// inclusive. A Cid of -1 keeps every Cid, and IncludeCheckBill false keeps only Uncheck
        /// rows. Returns an empty list when neither source has rows.
        /// </summary>
        public List<CashierBankReconciliationItemJournaDto> GetJournaList(CashierBankReconciliationQueryParams par)
        {
            // Journal bills are left-joined to the voucher index, so rows without a voucher are
            // still returned; only VoucherNo and VoucherType come from the join. WhereIF adds its
            // predicate only when its first argument is true.
            List<CashierBankReconciliationItemJournaDto> listFandC = DbManger
                .Queryable<Ac_Bill_Cashier_Journal_Db>()
                .LeftJoin<Models.Ac_Bill_Voucher_Index_Db>((m, voucher) => m.VoucherId == voucher.Id)
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .WhereIF(!par.IncludeCheckBill, m => m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .Select((m, voucher) => new CashierBankReconciliationItemJournaDto
                {
                    Id = m.Id,
                    AccountCheckState = m.AccountCheckState,
                    BusinessDate = m.BusinessDate,
                    Remark = m.Remark,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    Cid = m.Cid,
                    Rate = m.Rate,
                    AccountCheckDate = m.AccountCheckDate,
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
                    VoucherType = voucher.Type,
                    BillSource = (int)CashierAccountCheckBillSource.Bill,
                    CreateDate = m.CreateDate
                })
                .ToList();

            // Init items with DataType Journal supply extra journal entries; their Comment fills
            // Remark. Aid, Bid and Did are not projected here, so they stay at their defaults for
            // these rows when the names are looked up later.
            List<CashierBankReconciliationItemJournaDto> listFandC1 = DbManger
                .Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                .Where(m => m.Caid == par.Caid && m.DataType == (int)CashierBankInitDataType.Journal && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .WhereIF(!par.IncludeCheckBill, m => m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .Select(m => new CashierBankReconciliationItemJournaDto
                {
                    Id = m.Id,
                    AccountCheckState = m.AccountCheckState,
                    BusinessDate = m.BusinessDate.Value,
                    Remark = m.Comment,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    Cid = m.Cid,
                    Rate = m.Rate,
                    AccountCheckDate = m.AccountCheckDate,
                    BorrowTotal = m.BorrowTotal,
                    LoanTotal = m.LoanTotal,
                    Eid = m.Eid,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    SettlementDate = m.SettlementDate,
                    BillSource = (int)CashierAccountCheckBillSource.Local,
                    CreateDate = m.CreateDate
                })
                .ToList();
            // Returning early skips the merge, formatting and name lookups when both queries come
            // back empty.
            if (listFandC.Count == 0 && listFandC1.Count == 0)
            {
                return new List<CashierBankReconciliationItemJournaDto>();
            }
            // Indexed by the numeric VoucherType, with index 0 holding an empty string.
            string[] VoucherType = new string[] { "", "记", "收", "付", "转" };
            List<CashierBankReconciliationItemJournaDto> result = new List<CashierBankReconciliationItemJournaDto>();
            // Union drops duplicates by the DTO's equality. The combined list is then sorted by
            // BusinessDate with ties broken by CreateDate, so journal bills and init items
            // interleave in date order.
            result = listFandC
                .Union(listFandC1)
                .OrderBy(p => p.BusinessDate)
                .ThenBy(p => p.CreateDate)
                .ToList();

            // Mutates the sorted DTOs in place to add display-only strings.
            result.ForEach(x =>
            {
                // Only a positive VoucherNo gets a VoucherNoStr, so rows without one, including
                // the init items that never set it, keep it unset.
                if (x.VoucherNo > 0)
                {
                    // Example: VoucherType 2 and VoucherNo 15 give the array element at index 2
                    // followed by _15.
                    x.VoucherNoStr = $"{VoucherType[(int)x.VoucherType]}_{x.VoucherNo}";
                }

                // Each string field stays unset when its nullable date is null; otherwise the date
                // is formatted with the yyyy-MM-dd pattern.
                if (x.AccountCheckDate != null)
                {
                    x.AccountCheckDateStr = x.AccountCheckDate.Value.Format("yyyy-MM-dd");
                }

                if (x.SettlementDate != null)
                {
                    x.SettlementDateStr = x.SettlementDate.Value.Format("yyyy-MM-dd");
                }
            });
            // Each call receives an id selector, the property to fill and a BasType; together the
            // four calls cover the Aid, Did, Eid and Bid columns of the merged list.
            BaseInfoDisplayService.SetFullName(result, p => p.Aid, p => p.Afullname, BasType.Subject);
            BaseInfoDisplayService.SetFullName(result, p => p.Did, p => p.Dfullname, BasType.Dtype);
            BaseInfoDisplayService.SetFullName(result, p => p.Eid, p => p.Efullname, BasType.Etype);
            BaseInfoDisplayService.SetFullName(result, p => p.Bid, p => p.Bfullname, BasType.Billsowner);

            return result;
        }

        /// <summary>
        /// Builds the bank side the same way as GetJournaList, but with no voucher join, no
        /// settlement-date string, and names for Eid and Bid only.
        /// </summary>
        public List<CashierBankReconciliationItemBankDto> GetBankList(CashierBankReconciliationQueryParams par)
        {
            List<CashierBankReconciliationItemBankDto> listFandC = DbManger
                .Queryable<Ac_Bill_Cashier_Account_Db>()
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .WhereIF(!par.IncludeCheckBill, m => m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .Select(m => new CashierBankReconciliationItemBankDto
                {
                    Id = m.Id,
                    AccountCheckState = m.AccountCheckState,
                    AccountCheckDate = m.AccountCheckDate,
                    BusinessDate = m.BusinessDate,
                    Comment = m.Comment,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    Cid = m.Cid,
                    Rate = m.Rate,
                    BorrowTotal = m.BorrowTotal,
                    LoanTotal = m.LoanTotal,
                    Bid = m.Bid,
                    Eid = m.Eid,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    BillSource = (int)CashierAccountCheckBillSource.Bill,
                    CreateDate = m.CreateDate
                })
                .ToList();

            // Bank-type init items are filtered by SettlementDate, which is projected into
            // BusinessDate. In the merged list, bill rows therefore sort by business date and init
            // rows by settlement date in one column.
            List<CashierBankReconciliationItemBankDto> listFandC1 = DbManger
                .Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                .Where(m => m.Caid == par.Caid && m.DataType == (int)CashierBankInitDataType.Bank && m.SettlementDate >= par.DateStart && m.SettlementDate <= par.DateEnd)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .WhereIF(!par.IncludeCheckBill, m => m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .Select(m => new CashierBankReconciliationItemBankDto
                {
                    Id = m.Id,
                    AccountCheckState = m.AccountCheckState,
                    AccountCheckDate = m.AccountCheckDate,
                    BusinessDate = m.SettlementDate.Value,
                    Comment = m.Comment,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    Cid = m.Cid,
                    Rate = m.Rate,
                    BorrowTotal = m.BorrowTotal,
                    LoanTotal = m.LoanTotal,
                    Eid = m.Eid,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    BillSource = (int)CashierAccountCheckBillSource.Local,
                    CreateDate = m.CreateDate
                })
                .ToList();
            // Returns an empty list without sorting or name lookups when both bank sources are
            // empty.
            if (listFandC.Count == 0 && listFandC1.Count == 0)
            {
                return new List<CashierBankReconciliationItemBankDto>();
            }
            List<CashierBankReconciliationItemBankDto> result = new List<CashierBankReconciliationItemBankDto>();
            // Same merge and ordering as the journal side: Union, then BusinessDate, then
            // CreateDate.
            result = listFandC
                .Union(listFandC1)
                .OrderBy(p => p.BusinessDate)
                .ThenBy(p => p.CreateDate)
                .ToList();
            // Only the check date is formatted on this side.
            result.ForEach(x =>
            {
                if (x.AccountCheckDate != null)
                {
                    x.AccountCheckDateStr = x.AccountCheckDate.Value.Format("yyyy-MM-dd");
                }
            });

            // Only Eid and Bid are resolved because the bank DTO is projected without Aid or Did.
            BaseInfoDisplayService.SetFullName(result, p => p.Eid, p => p.Efullname, BasType.Etype);
            BaseInfoDisplayService.SetFullName(result, p => p.Bid, p => p.Bfullname, BasType.Billsowner);

            return result;
        }

        /// <summary>
        /// Pairs unchecked journal rows with unchecked bank rows and marks both as AutoCheck.
        /// Returns an error result when either side has no candidates or when no pair is found;
        /// otherwise it writes the pairs and returns a default-constructed result.
        /// </summary>
        public ObjResult<bool> AutoCheck(CashierBankReconciliationQueryParams par)
        {
            // Unlike GetJournaList, the Uncheck filter is always applied here regardless of
            // IncludeCheckBill, so already checked rows never take part in matching.
            List<CashierBankReconciliationItemCheckDto> listJournal = DbManger
                .Queryable<Ac_Bill_Cashier_Journal_Db>()
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .Select(m => new CashierBankReconciliationItemCheckDto
                {
                    Id = m.Id,
                    BusinessDate = m.BusinessDate,
                    Cid = m.Cid,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    BillSource = (int)CashierAccountCheckBillSource.Bill,
                    CreateDate = m.CreateDate,
                })
                .ToList();

            // Only the fields used for matching and write-back are projected. BillSource Local
            // sends a matched id of this row to the init-item table.
            List<CashierBankReconciliationItemCheckDto> listJournal2 = DbManger
                .Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                .Where(m => m.Caid == par.Caid && m.DataType == (int)CashierBankInitDataType.Journal && m.BusinessDate >= par.DateStart && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .Select(m => new CashierBankReconciliationItemCheckDto
                {
                    Id = m.Id,
                    BusinessDate = m.BusinessDate.Value,
                    Cid = m.Cid,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    BillSource = (int)CashierAccountCheckBillSource.Local,
                    CreateDate = m.CreateDate,
                })
                .ToList();
            // Returning here avoids loading the bank side when there is nothing to match against.
            if (listJournal.Count == 0 && listJournal2.Count == 0)
            {
                return ObjResult<bool>.Error("未找到满足自动勾对条件的数据");
            }
            // The BusinessDate then CreateDate order decides which journal rows claim bank rows
            // first. When several journal rows could match the same bank row, the earliest one
            // wins.
            List<CashierBankReconciliationItemCheckDto> listJournalAll = listJournal
                .Union(listJournal2)
                .OrderBy(p => p.BusinessDate)
                .ThenBy(p => p.CreateDate)
                .ToList();
            // The bank bill table uses the same Caid, date range, Uncheck and Cid filters as the
            // journal bill query.
            List<CashierBankReconciliationItemCheckDto> listBank = DbManger
                .Queryable<Ac_Bill_Cashier_Account_Db>()
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .Select(m => new CashierBankReconciliationItemCheckDto
                {
                    Id = m.Id,
                    BusinessDate = m.BusinessDate,
                    Cid = m.Cid,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    BillSource = (int)CashierAccountCheckBillSource.Bill,
                    CreateDate = m.CreateDate,
                })
                .ToList();
            // Bank-type init items use SettlementDate both as the filter and as BusinessDate, so
            // the optional day-difference rule compares against their settlement date.
            List<CashierBankReconciliationItemCheckDto> listBank1 = DbManger
                .Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                .Where(m => m.Caid == par.Caid && m.DataType == (int)CashierBankInitDataType.Bank && m.SettlementDate >= par.DateStart && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .Select(m => new CashierBankReconciliationItemCheckDto
                {
                    Id = m.Id,
                    BusinessDate = m.SettlementDate.Value,
                    Cid = m.Cid,
                    BorrowTotalY = m.BorrowTotalY,
                    LoanTotalY = m.LoanTotalY,
                    SettlementType = m.SettlementType,
                    SettlementNo = m.SettlementNo,
                    BillSource = (int)CashierAccountCheckBillSource.Local,
                    CreateDate = m.CreateDate,
                })
                .ToList();
            // Without any unchecked bank rows no pair is possible, so an error result is returned
            // before matching.
            if (listBank.Count == 0 && listBank1.Count == 0)
            {
                return ObjResult<bool>.Error("未找到满足自动勾对条件的数据");
            }
            // This list is consumed during matching: each matched bank row is removed so it cannot
            // be paired twice.
            List<CashierBankReconciliationItemCheckDto> listBankAll = listBank.Union(listBank1)
                .OrderBy(p => p.BusinessDate)
                .ThenBy(p => p.CreateDate)
                .ToList();

            // 待更新序列
            List<long> listIniUpdate = new List<long>();
            // Journal-bill ids go here and bank-bill ids go to listBankUpdate. A Local row from
            // either side goes to listIniUpdate, because both sides' init rows live in one table.
            List<long> listJournalUpdate = new List<long>();
            List<long> listBankUpdate = new List<long>();

            // Holds the position of the current inner item so the matched bank row can be removed
            // by index.
            int bankIndex = 0;
            // Greedy single pass: each row of listJournalAll, bound to bank here, takes the first
            // remaining row of listBankAll, bound to journa, that passes every rule. A journal row
            // with no match stays unchecked.
            foreach (var bank in listJournalAll)
            {
                // Once every bank row has been claimed, no remaining journal row can match, so the
                // outer loop stops.
                if (listBankAll.Count == 0)
                {
                    break;
                }
                // Reset to -1 and incremented at the top of each inner iteration, so it equals the
                // index of journa even on iterations that continue.
                bankIndex = -1;
                foreach (var journa in listBankAll)
                {
                    bankIndex++;
                    // Because && binds tighter than ||, a pair is skipped when Cid differs or when
                    // neither amount rule holds. The first rule is that bank.LoanTotalY is
                    // non-zero and equals journa.BorrowTotalY; the second is that
                    // bank.BorrowTotalY is non-zero and equals journa.LoanTotalY. Example:
                    // LoanTotalY 500 and BorrowTotalY 0 against a BorrowTotalY of 500 pass the
                    // first rule, while a row with both totals 0 never matches.
                    if (bank.Cid != journa.Cid || (bank.LoanTotalY == 0 || bank.LoanTotalY != journa.BorrowTotalY) && (bank.BorrowTotalY == 0 || bank.BorrowTotalY != journa.LoanTotalY))
                    {
                        continue;
                    }
                    if (par.IsDateDifference)
                    {
                        // TimeSpan.Days counts whole days truncated toward zero. With
                        // DateDifferenceDay 2, rows 2 days 23 hours apart pass, while rows 3 days
                        // apart are skipped.
                        if (Math.Abs((bank.BusinessDate - journa.BusinessDate).Days) > par.DateDifferenceDay)
                        {
                            continue;
                        }
                    }
                    // Each optional rule narrows the match only when its flag is set; an unset
                    // flag lets differing values through.
                    if (par.IsSettlementType && bank.SettlementType != journa.SettlementType)
                    {
                        continue;
                    }
                    if (par.IsSettlementNo && bank.SettlementNo != journa.SettlementNo)
                    {
                        continue;
                    }
                    // The outer row's source decides its table: Bill goes to the journal bill list
                    // and Local goes to the init-item list.
                    if (bank.BillSource == (int)CashierAccountCheckBillSource.Bill)
                    {
                        listJournalUpdate.Add(bank.Id);
                    }
                    else
                    {
                        listIniUpdate.Add(bank.Id);
                    }

                    // The inner row's source decides its table: Bill goes to the bank bill list
                    // and Local goes to the init-item list.
                    if (journa.BillSource == (int)CashierAccountCheckBillSource.Bill)
                    {
                        listBankUpdate.Add(journa.Id);
                    }
                    else
                    {
                        listIniUpdate.Add(journa.Id);
                    }
                    // The removal is followed at once by break, so this inner foreach does not
                    // advance over the changed list. The next outer iteration starts a fresh
                    // enumeration of listBankAll.
                    listBankAll.RemoveAt(bankIndex);
                    break;
                }
            }

            // Candidates on both sides do not guarantee a pair. When nothing matched, an error
            // result is returned and nothing is written.
            if (listIniUpdate.Count == 0 && listJournalUpdate.Count == 0 && listBankUpdate.Count == 0)
            {
                return ObjResult<bool>.Error("未找到满足自动勾对条件的数据");
            }

            // 保存更新
            CheckDbProcess(listIniUpdate, listJournalUpdate, listBankUpdate, (int)AccountCheckState.AutoCheck);

            return new ObjResult<bool>();
        }

        /// <summary>
        /// Writes checkType and today's date to every id in each list. A table whose list is empty
        /// is skipped, so no statement is sent for it. The three updates run one after another as
        /// separate commands.
        /// </summary>
        private void CheckDbProcess(List<long> listIniUpdate, List<long> listJournalUpdate, List<long> listBankUpdate, int checkType)
        {
            DateTime date = DateTime.Now;
            // Rebuilding the DateTime from year, month and day drops the time of day, so a call at
            // 15:40 stores midnight of the same day.
            date = new DateTime(date.Year, date.Month, date.Day);
            if (listIniUpdate.Any())
            {
                // The two SetColumns calls set the state and the check date, and Where limits the
                // update to the listed ids.
                DbManger.BizDb.Updateable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                    .SetColumns(p => p.AccountCheckState == checkType)
                    .SetColumns(p => p.AccountCheckDate == date)
                    .Where(p => listIniUpdate.Contains(p.Id))
                    .ExecuteCommand();
            }
            if (listJournalUpdate.Any())
            {
                DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>()
                    .SetColumns(p => p.AccountCheckState == checkType)
                    .SetColumns(p => p.AccountCheckDate == date)
                    .Where(p => listJournalUpdate.Contains(p.Id))
                    .ExecuteCommand();
            }
            if (listBankUpdate.Any())
            {
                DbManger.BizDb.Updateable<Ac_Bill_Cashier_Account_Db>()
                   .SetColumns(p => p.AccountCheckState == checkType)
                   .SetColumns(p => p.AccountCheckDate == date)
                   .Where(p => listBankUpdate.Contains(p.Id))
                   .ExecuteCommand();
            }

        }

        /// <summary>
        /// Marks the given ids as Check in their three tables. Each array must be non-null, and an
        /// empty array skips its table. Only rows currently Uncheck are updated, so ids that are
        /// already checked add nothing to the counts.
        /// </summary>
        public ObjResult<bool> HandCheck(long[] iniIds, long[] journaIds, long[] bankIds)
        {
            DateTime date = DateTime.Now;
            date = new DateTime(date.Year, date.Month, date.Day);
            // Each counter holds the affected-row count of one table; the result is an error only
            // when all three stay 0.
            int handOperrCount = 0;
            int handOperrCount1 = 0;
            int handOperrCount2 = 0;
            if (iniIds.Length != 0)
            {
                // 获取待勾对线下记录
                handOperrCount = DbManger.BizDb.Updateable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                    .SetColumns(m => new Ac_Bas_Cashier_Bank_Init_Item_Db
                    {
                        AccountCheckState = (int)AccountCheckState.Check,
                        AccountCheckDate = date
                    })
                    .Where(m => iniIds.Contains(m.Id) && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            if (journaIds.Length != 0)
            {
                // 获取待勾对日记账记录
                handOperrCount1 = DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>()
                    .SetColumns(m => new Ac_Bill_Cashier_Journal_Db
                    {
                        AccountCheckState = (int)AccountCheckState.Check,
                        AccountCheckDate = date
                    })
                    .Where(m => journaIds.Contains(m.Id) && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            // 获取待勾对银行记录
            if (bankIds.Length != 0)
            {
                handOperrCount2 = DbManger.BizDb.Updateable<Ac_Bill_Cashier_Account_Db>()
                    .SetColumns(m => new Ac_Bill_Cashier_Account_Db
                    {
                        AccountCheckState = (int)AccountCheckState.Check,
                        AccountCheckDate = date
                    })
                    .Where(m => bankIds.Contains(m.Id) && m.AccountCheckState == (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            // Example: iniIds holding two already checked rows, with the other arrays empty, gives
            // counts 0, 0 and 0 and an error result.
            if (handOperrCount == 0 && handOperrCount1 == 0 && handOperrCount2 == 0)
            {
                return ObjResult<bool>.Error("未找到满足勾对条件的数据");
            }
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Clears every check for Caid across all four sources. Journal bills and bank bills are
        /// selected by BusinessDate within DateStart..DateEnd. Journal-type init items are selected
        /// by BusinessDate and bank-type init items by SettlementDate. A Cid of -1 applies no Cid
        /// filter.
        /// </summary>
        public ObjResult<bool> CancelAllCheck(CashierAccountiTeconciliationItemQueryParams par)
        {
            // On cancel, AccountCheckDate is also set to today's midnight rather than cleared.
            DateTime date = DateTime.Now;
            date = new DateTime(date.Year, date.Month, date.Day);
            // AccountCheckState > Uncheck selects every row whose state value is above Uncheck's,
            // whatever kind of check set it.
            var count = DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>()
                .SetColumns(m => new Ac_Bill_Cashier_Journal_Db
                {
                    AccountCheckState = (int)AccountCheckState.Uncheck,
                    AccountCheckDate = date
                })
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .ExecuteCommand();
            // Journal-type init items are reset by BusinessDate, matching how GetJournaList
            // selects them.
            var count1 = DbManger.BizDb.Updateable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                .SetColumns(m => new Ac_Bas_Cashier_Bank_Init_Item_Db
                {
                    AccountCheckState = (int)AccountCheckState.Uncheck,
                    AccountCheckDate = date
                })
                .Where(m => m.Caid == par.Caid && m.DataType == (int)CashierBankInitDataType.Journal && m.BusinessDate >= par.DateStart && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .ExecuteCommand();
            // Bank-type init items are reset by SettlementDate, matching how GetBankList selects
            // them.
            var count2 = DbManger.BizDb.Updateable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                .SetColumns(m => new Ac_Bas_Cashier_Bank_Init_Item_Db
                {
                    AccountCheckState = (int)AccountCheckState.Uncheck,
                    AccountCheckDate = date
                })
                .Where(m => m.Caid == par.Caid && m.DataType == (int)CashierBankInitDataType.Bank && m.SettlementDate >= par.DateStart && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .ExecuteCommand();
            var count3 = DbManger.BizDb.Updateable<Ac_Bill_Cashier_Account_Db>()
                .SetColumns(m => new Ac_Bill_Cashier_Account_Db
                {
                    AccountCheckState = (int)AccountCheckState.Uncheck,
                    AccountCheckDate = date
                })
                .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                .WhereIF(par.Cid != -1, m => m.Cid == par.Cid)
                .ExecuteCommand();

            // An error result means none of the four updates touched a row; a single changed row
            // in any table counts as success.
            if (count == 0 && count1 == 0 && count2 == 0 && count3 == 0)
            {
                return ObjResult<bool>.Error("未找到满足取消勾对条件的数据");
            }
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Works like HandCheck in reverse: resets the given ids to Uncheck, touching only rows
        /// whose state value is above Uncheck's. Returns an error result when no row in any table
        /// changed.
        /// </summary>
        public ObjResult<bool> CancelCheck(long[] iniIds, long[] journaIds, long[] bankIds)
        {
            DateTime date = DateTime.Now;
            date = new DateTime(date.Year, date.Month, date.Day);
            int handOperrCount = 0;
            int handOperrCount1 = 0;
            int handOperrCount2 = 0;
            if (iniIds.Length != 0)
            {
                // 获取待勾对线下记录
                handOperrCount = DbManger.BizDb.Updateable<Ac_Bas_Cashier_Bank_Init_Item_Db>()
                    .SetColumns(m => new Ac_Bas_Cashier_Bank_Init_Item_Db
                    {
                        AccountCheckState = (int)AccountCheckState.Uncheck,
                        AccountCheckDate = date
                    })
                    .Where(m => iniIds.Contains(m.Id) && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            if (journaIds.Length != 0)
            {
                // 获取待勾对日记账记录
                handOperrCount1 = DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>()
                    .SetColumns(m => new Ac_Bill_Cashier_Journal_Db
                    {
                        AccountCheckState = (int)AccountCheckState.Uncheck,
                        AccountCheckDate = date
                    })
                    .Where(m => journaIds.Contains(m.Id) && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            // 获取待勾对银行记录
            if (bankIds.Length != 0)
            {
                handOperrCount2 = DbManger.BizDb.Updateable<Ac_Bill_Cashier_Account_Db>()
                    .SetColumns(m => new Ac_Bill_Cashier_Account_Db
                    {
                        AccountCheckState = (int)AccountCheckState.Uncheck,
                        AccountCheckDate = date
                    })
                    .Where(m => bankIds.Contains(m.Id) && m.AccountCheckState > (int)AccountCheckState.Uncheck)
                    .ExecuteCommand();
            }
            // As in HandCheck, ids that were already unchecked add nothing to the counts, so only
            // a call that changes no row at all yields the error.
            if (handOperrCount == 0 && handOperrCount1 == 0 && handOperrCount2 == 0)
            {
                return ObjResult<bool>.Error("未找到满足取消勾对条件的数据");
            }
            return new ObjResult<bool>(true);
        }
    }
}
