/*
 * Closes the accounting ledger at a chosen period and can also trigger the cashier carry-forward.
 * Processing reads the posted vouchers dated before that period and merges them with the current
 * opening rows and their items, grouped per currency, account and auxiliary key. From these it
 * builds new opening items and one header per currency and account. Inside one transaction it
 * archives and deletes the old opening rows and the earlier vouchers, inserts the rebuilt rows,
 * moves the start-month flag and adjusts the cash flow projects' accumulated totals. The cashier
 * service is prepared before this work and run after it only when the ledger part does not fail.
 */
using Ac.IBusiness.BasicSet;
using Ac.Model.QueryParams.BaseInfo;
using Models;
using System.Collections.Generic;
using System.Linq;
using System;
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.Model.Enum;
using Tallenex.Business.TypeS.BasicSet;

namespace Ac.Business.TypeS.BasicSet
{
    /// <summary>
    /// 年末结账
    /// </summary>
    public partial class AnnualValanceService : IAnnualValanceService
    {
        /// <summary>
        /// Loads only accounts with Sid 2 and SonNum 0. Processing keys them by Id, and any old
        /// item or voucher movement whose Aid is missing here is dropped from the rebuild.
        /// </summary>
        private List<Ac_Bas_Account_Db> GetAccountList()
        {
            return DbManger.GetList<Ac_Bas_Account_Db>(p => p.Sid == 2 && p.SonNum == 0);
        }
        /// <summary>
        /// Returns the opening rows of every Sid; Processing filters them to its own Sid.
        /// </summary>
        private List<Ac_Bas_Finance_Init_Db> GetFinanceInit()
        {
            return DbManger.GetList<Ac_Bas_Finance_Init_Db>();
        }
        /// <summary>
        /// Returns the cash flow projects with Sid 2, whose AccumulateTotal Processing may rewrite.
        /// </summary>
        private List<Ac.Model.Asset.Ac_Report_Cash_Project_Index_Db> GetCashProjectInit()
        {
            return DbManger.GetList<Ac.Model.Asset.Ac_Report_Cash_Project_Index_Db>(p => p.Sid == 2);
        }
        private List<Ac_Bill_Voucher_Item_Dto> VoucherCurrencyAccountSummary(List<Ac_Bill_Voucher_Item_Dto> list)
        {
            return list.GroupBy(p => new { p.Cid, p.Aid })
               .Select(gr => new Ac_Bill_Voucher_Item_Dto()
               {
                   Cid = gr.Key.Cid,
                   Aid = gr.Key.Aid,
                   BorrowTotal = gr.Sum(item => item.BorrowTotal),
                   LoanTotal = gr.Sum(item => item.LoanTotal), //原币贷方累计
                   BorrowTotalY = gr.Sum(item => item.BorrowTotalY), //功能借方累计
                   LoanTotalY = gr.Sum(item => item.LoanTotalY), //功能贷方累计
               })
               .ToList();
        }
        /// <summary>
        /// Only runs the cashier pre-processing and returns true; the cashier Processing step is
        /// not called here.
        /// </summary>
        public ObjResult<bool> CashierProcessing(AnnualValanceParsms par)
        {
            var proService = new CashierAnnualBalanceService();
            //预处理
            proService.PreProcessing(par);
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// One line of the voucher movement before the new start period: the sums of one currency,
        /// account and auxiliary set, split by whether the vouchers fall in the new start's year
        /// and whether they are profit-and-loss carry-forward vouchers (SourceType 2).
        /// </summary>
        private class VoucherMovement
        {
            public int Cid { get; set; }
            public int Aid { get; set; }
            public int Bid { get; set; }
            public int Did { get; set; }
            public int Eid { get; set; }
            public int Kid { get; set; }
            public int Brid { get; set; }
            public int PrId { get; set; }
            public int Pid { get; set; }
            /// <summary>
            /// 1 when the voucher's BillDate is on or after the year start worked out in
            /// Processing, otherwise 0.
            /// </summary>
            public int InYear { get; set; }
            /// <summary>
            /// 1 for vouchers with SourceType 2; these are left out of PlTotal so the carry-forward
            /// entries do not cancel the year's profit and loss.
            /// </summary>
            public int IsCarry { get; set; }
            public decimal BorrowTotal { get; set; }
            public decimal LoanTotal { get; set; }
            /// <summary>
            /// Sum of the line Total over lines with a nonzero BorrowTotal; LoanTotalY is the same
            /// over lines with a nonzero LoanTotal.
            /// </summary>
            public decimal BorrowTotalY { get; set; }
            public decimal LoanTotalY { get; set; }
            /// <summary>
            /// Net quantity: positive for debit lines and negative for all other lines.
            /// </summary>
            public decimal Qty { get; set; }
        }

        /// <summary>
        /// 年结: the chosen period (AcSelectDate, its begin date) becomes the ledger's start period.
        /// The booked vouchers before it fold into the opening balances of their accounts and
        /// auxiliary items (opening balance, year-start balance, the year's debit and credit and
        /// the year's actual profit and loss), and move with the old opening rows and their cash
        /// flow distributions to the history tables the rebuild clears; the cash flow projects'
        /// accumulated totals take the moved distributions. With a cashier period chosen, the
        /// cashier carry-forward runs after it.
        /// </summary>
        public ObjResult<bool> Processing(AnnualValanceParsms par)
        {
            // The cashier service is prepared before the ledger work and run at the end, so a
            // ledger failure that returns early also skips the cashier step.
            CashierAnnualBalanceService cashier = null;
            if (par.CashierYear > 0)
            {
                cashier = new CashierAnnualBalanceService();
                cashier.PreProcessing(par);
            }
            // DateTime.MinValue means no accounting period was chosen, and only the cashier part
            // runs.
            if (par.AcSelectDate != DateTime.MinValue)
            {
                int sid = (int)SidTypeEnum.Account;
                // The chosen period is matched by its begin date against the date part of
                // AcSelectDate.
                var period = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.Sid == sid && p.FbeginData == par.AcSelectDate.Date);
                CustomError.Check(period == null, "会计期间不存在，不能年结！");
                var startPeriod = PeriodService.GetStartUsingPeroidInfo(sid);
                CustomError.Check(startPeriod == null || startPeriod.FbeginData >= period.FbeginData, "年结期间必须在开账期间之后！");
                // The year's totals start at the new start's first month, or at the old start when
                // the ledger was opened later in that year.
                var yearStartPeriod = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.Sid == sid && p.FYear == period.FYear && p.FMonth == 1);
                // Example: the ledger started in month 4 of year N and the new start is month 10
                // of year N. Month 1 of year N begins before the old start, so yearStart is the
                // old start. For a new start in year N+1, yearStart is month 1 of N+1.
                DateTime yearStart = yearStartPeriod == null || yearStartPeriod.FbeginData < startPeriod.FbeginData ? startPeriod.FbeginData : yearStartPeriod.FbeginData;
                // When the years match, the old items' year totals carry over. Otherwise those
                // totals restart and the year-start balance is rebuilt.
                bool sameYear = startPeriod.FYear == period.FYear;

                var accounts = GetAccountList().ToDictionary(p => p.Id);
                var oldInit = GetFinanceInit().Where(p => p.Sid == sid).ToList();
                var oldInitIds = new HashSet<long>(oldInit.Select(p => p.Id));
                // All items are read and then kept only if their Mid is one of this Sid's opening
                // rows, so initCid below always has an entry for each kept item.
                var oldItems = DbManger.GetList<Ac_Bas_Finance_Init_Item_Db>().Where(p => oldInitIds.Contains(p.Mid)).ToList();
                // The query covers only vouchers with BillState 3 and RedState 0 dated before the
                // new start. Because grouping also uses InYear and IsCarry, one auxiliary key can
                // return up to four rows.
                var movements = DbManger.Ado.SqlQuery<VoucherMovement>(@"SELECT b.Cid, b.Aid, b.Bid, b.Did, b.Eid, b.Kid, b.Brid, b.PrId, b.Pid,
                    CASE WHEN a.BillDate >= @YearStart THEN 1 ELSE 0 END AS InYear, CASE WHEN a.SourceType = 2 THEN 1 ELSE 0 END AS IsCarry,
                    SUM(b.BorrowTotal) AS BorrowTotal, SUM(b.LoanTotal) AS LoanTotal,
                    SUM(CASE WHEN b.BorrowTotal <> 0 THEN b.Total ELSE 0 END) AS BorrowTotalY, SUM(CASE WHEN b.LoanTotal <> 0 THEN b.Total ELSE 0 END) AS LoanTotalY,
                    SUM(CASE WHEN b.BorrowTotal <> 0 THEN b.Qty ELSE - b.Qty END) AS Qty
                    FROM Ac_Bill_Voucher_Index a JOIN Ac_Bill_Voucher_Item b ON a.Id = b.Mid
                    WHERE a.Sid = @Sid AND a.BillDate < @Start AND a.BillState = 3 AND a.RedState = 0
                    GROUP BY b.Cid, b.Aid, b.Bid, b.Did, b.Eid, b.Kid, b.Brid, b.PrId, b.Pid,
                    CASE WHEN a.BillDate >= @YearStart THEN 1 ELSE 0 END, CASE WHEN a.SourceType = 2 THEN 1 ELSE 0 END",
                    new { Sid = sid, Start = period.FbeginData, YearStart = yearStart });

                // Lets an item whose own Cid is 0 take the currency of its opening row.
                var initCid = oldInit.ToDictionary(p => p.Id, p => p.Cid);
                // Currency 0 counts as the local currency 1, as the ledger reports take it.
                Func<int, int> localCid = c => c <= 1 ? 1 : c;
                // Old items and movements are tagged with the same nine-part key, so one group
                // merges a key's old balance with all of its movement.
                var items = oldItems.Select(p => new { Key = (Cid: localCid(p.Cid == 0 ? initCid[p.Mid] : p.Cid), p.Aid, p.Bid, p.Did, p.Eid, p.Kid, p.Brid, p.PrId, p.Pid), Old = p, Move = (VoucherMovement)null })
                    .Concat(movements.Select(p => new { Key = (Cid: localCid(p.Cid), p.Aid, p.Bid, p.Did, p.Eid, p.Kid, p.Brid, p.PrId, p.Pid), Old = (Ac_Bas_Finance_Init_Item_Db)null, Move = p }))
                    .Where(p => accounts.ContainsKey(p.Key.Aid))
                    .GroupBy(p => p.Key)
                    .Select(g =>
                    {
                        // Always found, because the Where above removed keys whose Aid is not
                        // among the loaded accounts.
                        var account = accounts[g.Key.Aid];
                        // The balance moves on the account's own side: debit less credit for a debit
                        // account (Direction false), credit less debit for a credit account.
                        Func<decimal, decimal, decimal> sign = (borrow, loan) => account.Direction ? loan - borrow : borrow - loan;
                        var olds = g.Where(p => p.Old != null).Select(p => p.Old).ToList();
                        var all = g.Where(p => p.Move != null).Select(p => p.Move).ToList();
                        var inYear = all.Where(p => p.InYear == 1).ToList();
                        var before = all.Where(p => p.InYear == 0).ToList();
                        // Only profit-and-loss accounts get PlTotal movement, taken from the new
                        // year's vouchers that are not carry-forward vouchers.
                        var pl = account.Type == (int)AcTypeEnum.PL ? inYear.Where(p => p.IsCarry == 0).ToList() : new List<VoucherMovement>();
                        var item = new Ac_Bas_Finance_Init_Item_Db
                        {
                            Id = IdTools.NextId(),
                            Sid = sid,
                            Cid = g.Key.Cid,
                            Aid = g.Key.Aid,
                            Bid = g.Key.Bid,
                            Did = g.Key.Did,
                            Eid = g.Key.Eid,
                            Kid = g.Key.Kid,
                            Brid = g.Key.Brid,
                            PrId = g.Key.PrId,
                            Pid = g.Key.Pid,
                            IniTotal = olds.Sum(p => p.IniTotal) + all.Sum(p => sign(p.BorrowTotal, p.LoanTotal)),
                            IniTotalY = olds.Sum(p => p.IniTotalY) + all.Sum(p => sign(p.BorrowTotalY, p.LoanTotalY)),
                            IniQty = olds.Sum(p => p.IniQty) + all.Sum(p => account.Direction ? -p.Qty : p.Qty),
                            YearBorrow = (sameYear ? olds.Sum(p => p.YearBorrow) : 0) + inYear.Sum(p => p.BorrowTotal),
                            YearBorrowY = (sameYear ? olds.Sum(p => p.YearBorrowY) : 0) + inYear.Sum(p => p.BorrowTotalY),
                            YearLoan = (sameYear ? olds.Sum(p => p.YearLoan) : 0) + inYear.Sum(p => p.LoanTotal),
                            YearLoanY = (sameYear ? olds.Sum(p => p.YearLoanY) : 0) + inYear.Sum(p => p.LoanTotalY),
                            PlTotal = (sameYear ? olds.Sum(p => p.PlTotal) : 0) + pl.Sum(p => sign(p.BorrowTotal, p.LoanTotal)),
                            PlTotalY = (sameYear ? olds.Sum(p => p.PlTotalY) : 0) + pl.Sum(p => sign(p.BorrowTotalY, p.LoanTotalY))
                        };
                        // In the same year the year-start balance stays; in a later year it is the
                        // old opening balance with the movement before the new year.
                        item.YearTotal = sameYear ? olds.Sum(p => p.YearTotal) : olds.Sum(p => p.IniTotal) + before.Sum(p => sign(p.BorrowTotal, p.LoanTotal));
                        // Example for a later year on a debit account: an old IniTotalY of 200
                        // plus movement from before the year start with debit 50 and credit 10
                        // gives a YearTotalY of 240.
                        item.YearTotalY = sameYear ? olds.Sum(p => p.YearTotalY) : olds.Sum(p => p.IniTotalY) + before.Sum(p => sign(p.BorrowTotalY, p.LoanTotalY));
                        return item;
                    })
                    .Where(p => p.IniTotal != 0 || p.IniTotalY != 0 || p.IniQty != 0 || p.YearTotal != 0 || p.YearTotalY != 0 || p.YearBorrow != 0 || p.YearLoan != 0 || p.PlTotal != 0)
                    .ToList();
                // The opening rows are the sums of their items, as the finance init import writes them.
                var headers = items.GroupBy(p => new { p.Cid, p.Aid }).Select(g =>
                {
                    // Each header gets the new start period's year and month, with totals summed
                    // from its own items.
                    var header = new Ac_Bas_Finance_Init_Db
                    {
                        Id = IdTools.NextId(),
                        CreateDate = DateTime.Now,
                        Sid = sid,
                        IniYear = period.FYear,
                        IniMonth = period.FMonth,
                        Cid = g.Key.Cid,
                        Aid = g.Key.Aid,
                        IniQty = g.Sum(p => p.IniQty),
                        YearTotal = g.Sum(p => p.YearTotal),
                        YearTotalY = g.Sum(p => p.YearTotalY),
                        YearBorrow = g.Sum(p => p.YearBorrow),
                        YearBorrowY = g.Sum(p => p.YearBorrowY),
                        YearLoan = g.Sum(p => p.YearLoan),
                        YearLoanY = g.Sum(p => p.YearLoanY),
                        IniTotal = g.Sum(p => p.IniTotal),
                        IniTotalY = g.Sum(p => p.IniTotalY),
                        PlTotal = g.Sum(p => p.PlTotal),
                        PlTotalY = g.Sum(p => p.PlTotalY)
                    };
                    // This changes the items already in the list, which ToList fixed in place. The
                    // items therefore carry their header's Id when they are inserted.
                    g.ToList().ForEach(p => p.Mid = header.Id);
                    return header;
                }).ToList();

                // 现金流量项目: the accumulated totals take the moved vouchers' distributions (only
                // those of the new year when the year changes).
                var projects = GetCashProjectInit();
                // Totals per ProjectId over vouchers before the new start; when the year changes,
                // only those dated from yearStart count. Projects without any such voucher are
                // missing from the dictionary and are read as 0 below.
                var distributions = DbManger.Ado.SqlQuery<Ac.Model.Asset.Ac_Bill_Voucher_Distribution_Db>(@"SELECT c.ProjectId, SUM(c.Total) AS Total
                    FROM Ac_Bill_Voucher_Distribution c JOIN Ac_Bill_Voucher_Index a ON a.Id = c.VoucherId
                    WHERE a.Sid = @Sid AND a.BillDate < @Start AND (@SameYear = 1 OR a.BillDate >= @YearStart) GROUP BY c.ProjectId",
                    new { Sid = sid, Start = period.FbeginData, YearStart = yearStart, SameYear = sameYear ? 1 : 0 }).ToDictionary(p => p.ProjectId, p => p.Total);

                try
                {
                    // Everything from archiving to the project updates shares this transaction, so
                    // an error rolls back the deletions as well.
                    DbManger.BizDb.Ado.BeginTran();
                    // Each history copy runs before its delete. Items are deleted before their
                    // headers, because the headers' Ids select them. The temp table fixes the
                    // voucher Ids once, so distributions, lines and indexes go in that order. The
                    // start-month flag is cleared before it is set on the new period, leaving one
                    // start month for the Sid, and AnnualBalanceDate is stored as yyyy-MM-dd.
                    DbManger.Ado.ExecuteCommand(@" INSERT INTO Ac_Bas_Finance_Init_History SELECT * FROM Ac_Bas_Finance_Init WHERE Sid = @Sid
                        INSERT INTO Ac_Bas_Finance_Init_Item_History SELECT * FROM Ac_Bas_Finance_Init_Item WHERE Mid IN (SELECT Id FROM Ac_Bas_Finance_Init WHERE Sid = @Sid)
                        DELETE Ac_Bas_Finance_Init_Item WHERE Mid IN (SELECT Id FROM Ac_Bas_Finance_Init WHERE Sid = @Sid)
                        DELETE Ac_Bas_Finance_Init WHERE Sid = @Sid
                        CREATE TABLE #TempId (id BIGINT)
                        INSERT INTO #TempId (id) SELECT Id FROM Ac_Bill_Voucher_Index WHERE Sid = @Sid AND BillDate < @Start
                        INSERT INTO Ac_Bill_Voucher_Index_History SELECT * FROM Ac_Bill_Voucher_Index WHERE Id IN (SELECT id FROM #TempId)
                        INSERT INTO Ac_Bill_Voucher_Item_History SELECT * FROM Ac_Bill_Voucher_Item WHERE Mid IN (SELECT id FROM #TempId)
                        INSERT INTO Ac_Bill_Voucher_Distribution_History SELECT * FROM Ac_Bill_Voucher_Distribution WHERE VoucherId IN (SELECT id FROM #TempId)
                        DELETE Ac_Bill_Voucher_Distribution WHERE VoucherId IN (SELECT id FROM #TempId)
                        DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT id FROM #TempId)
                        DELETE Ac_Bill_Voucher_Index WHERE Id IN (SELECT id FROM #TempId)
                        DROP TABLE #TempId
                        UPDATE Ac_Bas_Period SET IsStartMonth = 0 WHERE Sid = @Sid AND IsStartMonth = 1
                        UPDATE Ac_Bas_Period SET IsStartMonth = 1 WHERE Id = @PeriodId
                        UPDATE Ac_Sys_Config SET ConfigValue = @AnnualBalanceDate WHERE ConfigKey = 'AnnualBalanceDate' ",
                        new { Sid = sid, Start = period.FbeginData, PeriodId = period.Id, AnnualBalanceDate = period.FbeginData.Format("yyyy-MM-dd") });
                    // The new headers and items are inserted only after the old rows for this Sid
                    // have been deleted.
                    DbManger.InsertableList(headers);
                    DbManger.InsertableList(items);
                    foreach (var project in projects)
                    {
                        decimal moved = distributions.ContainsKey(project.Id) ? distributions[project.Id] : 0;
                        // Example: in the same year, an AccumulateTotal of 500 with 80 moved
                        // becomes 580. In a later year with nothing moved, the total becomes 0.
                        decimal total = (sameYear ? project.AccumulateTotal : 0) + moved;
                        // Projects whose total does not change get no update.
                        if (total != project.AccumulateTotal)
                        {
                            // Copies the Id into a local so the Where expression compares against
                            // a plain value.
                            long projectId = project.Id;
                            DbManger.Updateable<Ac.Model.Asset.Ac_Report_Cash_Project_Index_Db>().SetColumns(p => p.AccumulateTotal == total).Where(p => p.Id == projectId).ExecuteCommand();
                        }
                    }
                    DbManger.BizDb.Ado.CommitTran();
                }
                catch (Exception ex)
                {
                    LogTools.Error(ex, "年结失败");
                    // After a rollback the method returns the error message, so the cache is not
                    // invalidated and the cashier step does not run.
                    DbManger.BizDb.Ado.RollbackTran();
                    return ObjResult<bool>.Error(ex.Message);
                }
                // Clears the cached periods of this Sid after commit, since the start month has
                // moved.
                CacheManager.InvalidPeriod(sid);
            }
            // Runs only when a cashier year was given and PreProcessing ran above.
            cashier?.Processing();
            return new ObjResult<bool>(true);
        }
    }
}
