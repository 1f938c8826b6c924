/*
 * Builds the rows of a balance table keyed by currency, account and the Bid, Pid, Did, Eid and
 * Brid columns. Two opening-balance sources and two bill-movement sources are merged per key and
 * joined to the account list. Those rows are rolled up into parent-account rows by TypeId prefix
 * and finished with end balances, directions and unit prices. Rows of accounts without children
 * are then totalled per currency and type, and per currency overall, using placeholder rows kept
 * in the shared emptySumList field. Detail and parent rows are filtered by the options in par,
 * named and renumbered, and returned with the subtotal and total rows in currency, type and SortId
 * order.
 */
using Ac.IBusiness.Report.Ledger;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Model.Report;
using Models;
using Ac.Model;
using Ac.Core.Cache;
using Ac.Core;
using System.Linq.Expressions;
using Ac.Core.Extension;
using System.Data;
using Ac.Business.Core.Extension;

namespace Ac.Business.TypeS.Report.Ledger
{
    public partial class SupplementaryAccountingBalanceTableService
    {
        /// <summary>
        /// Reads par, atypeList, currencyList and isMulticurrency and rebuilds emptySumList, so
        /// those fields must be set before the call.
        /// </summary>
        private List<SupplementaryAccountingBalanceTableListDto> DataProcessing()
        {
            // Opening balances come from two sources and movements from GetBillData with arguments
            // 1 and 2. Each table's rows carry the same seven-part key that every join below uses.
            var tableInit = GetFinanceInit();
            var tableBillInit = GetBillInit();
            var tableBillData = GetBillData(1);
            var tableBillDataHadloan = GetBillData(2);

            // Rebuilt on every call: one placeholder row per currency and account type, plus one
            // Type 7 row per currency. The later joins tell subtotal placeholders from total
            // placeholders only by SortId 10000000 versus 10000010.
            emptySumList = new List<SupplementaryAccountingBalanceTableListDto>();
            // Without multiple currencies only par.Cid is used, with -1 mapped to 0.
            var currencyids = isMulticurrency ? currencyList.Select(p => p.cid).ToArray() : new[] { par.Cid == -1 ? 0 : par.Cid };
            // Distinct Type values of the accounts, in first-seen order.
            var typeids = atypeList.GroupBy(p => new { p.Type }).Select(p => p.Key.Type).ToArray();
            // Indexed directly by Type, so a Type outside 0 to 6 throws IndexOutOfRangeException
            // in the loop below.
            var typenames = new string[]{ "","资产","负债", "共同", "权益", "成本", "损益" };
            foreach (var cid in currencyids)//要对多币种情况进行小计合计处理，后面要处理原币经常列明细账为0的情况
            {
                foreach (var i in typeids)
                {
                    var dto = new SupplementaryAccountingBalanceTableListDto { SortId = 10000000, Cid = cid, Type = i, UserCode = typenames[i] };
                    emptySumList.Add(dto);
                }
                // Type 7 lies past the last label index and marks the per-currency grand total
                // row.
                emptySumList.Add(new SupplementaryAccountingBalanceTableListDto {  SortId = 10000010 , Cid = cid, Type = 7, UserCode = "总计" });
            }
            // Collects every distinct seven-part key found in any source, then left-joins each
            // source onto it, so a source lacking that key contributes null. A source with two
            // rows for one key yields two combined rows, repeating the other sources' values in
            // each. The inner join on Aid that follows drops keys whose account is not in
            // atypeList. It adds the two opening sources into the Ini fields and the two bill
            // sources into the Current and Year fields, counting a missing source as 0.
            var dataRows = tableInit.Union(tableBillInit).Union(tableBillData).Union(tableBillDataHadloan)
                .GroupBy(s => new { s.Cid, s.Aid, s.Bid, s.Pid, s.Did, s.Eid, s.Brid })
                .Select(p => new SupplementaryAccountingBalanceTableListDto { Cid = p.Key.Cid, Aid = p.Key.Aid, Bid = p.Key.Bid, Pid = p.Key.Pid, Did = p.Key.Did, Eid = p.Key.Eid, Brid = p.Key.Brid }).ToList()
                .GroupJoin(tableInit,
                m => new { m.Cid, m.Aid, m.Bid, m.Pid, m.Did, m.Eid, m.Brid },
                a1 => new { a1.Cid, a1.Aid, a1.Bid, a1.Pid, a1.Did, a1.Eid, a1.Brid },
                (m, tb1) => new { m, tb1 }).SelectMany(a => a.tb1.DefaultIfEmpty(), (a, inif) => new { a.m, inif }).GroupJoin(tableBillInit,
                a => new { a.m.Cid, a.m.Aid, a.m.Bid, a.m.Pid, a.m.Did, a.m.Eid, a.m.Brid },
                a2 => new { a2.Cid, a2.Aid, a2.Bid, a2.Pid, a2.Did, a2.Eid, a2.Brid },
                (a, tb2) => new { a.m, a.inif, tb2 }).SelectMany(a => a.tb2.DefaultIfEmpty(), (a, inib) => new { a.m, a.inif, inib }).GroupJoin(tableBillData,
                a => new { a.m.Cid, a.m.Aid, a.m.Bid, a.m.Pid, a.m.Did, a.m.Eid, a.m.Brid },
                a3 => new { a3.Cid, a3.Aid, a3.Bid, a3.Pid, a3.Did, a3.Eid, a3.Brid },
                (a, tb3) => new { a.m, a.inif, a.inib, tb3 }).SelectMany(a => a.tb3.DefaultIfEmpty(), (a, billc) => new { a.m, a.inif, a.inib, billc }).GroupJoin(tableBillDataHadloan,
                a => new { a.m.Cid, a.m.Aid, a.m.Bid, a.m.Pid, a.m.Did, a.m.Eid, a.m.Brid },
                a4 => new { a4.Cid, a4.Aid, a4.Bid, a4.Pid, a4.Did, a4.Eid, a4.Brid },
                (a, tb4) => new { a.m, a.inif, a.inib, a.billc, tb4 }).SelectMany(a => a.tb4.DefaultIfEmpty(), (a, billy) => new { a.m, a.inif, a.inib, a.billc, billy });
            //把属性有效的，有明细账的科目带出来
            var data = dataRows.Join(atypeList, s => s.m.Aid, a5 => a5.Id, (s, atype) => new SupplementaryAccountingBalanceTableListDto
         {
             SortId = atype.SortId,
             Cid = s.m.Cid,
             Aid = atype.Id,
             UserCode = atype.UserCode,
             FullName = atype.FullName,
             TypeId = atype.TypeId,
             ParId = atype.ParId,
             SonNum = atype.SonNum,
             Type = atype.Type,
             Leveal = atype.Leveal,
             AtypeDirection = Convert.ToInt32(atype.Direction),
             Bid = s.m.Bid,
             Pid = s.m.Pid,
             Did = s.m.Did,
             Eid = s.m.Eid,
             Brid = s.m.Brid,
             IniQty = (s.inif == null ? 0 : s.inif.IniQty) + (s.inib == null ? 0 : s.inib.IniQty), IniTotal = (s.inif == null ? 0 : s.inif.IniTotal) + (s.inib == null ? 0 : s.inib.IniTotal), IniTotalY = (s.inif == null ? 0 : s.inif.IniTotalY) + (s.inib == null ? 0 : s.inib.IniTotalY),
             CurrentBorrowTotal = (s.billc == null ? 0 : s.billc.CurrentBorrowTotal) + (s.billy == null ? 0 : s.billy.CurrentBorrowTotal), CurrentBorrowTotalY = (s.billc == null ? 0 : s.billc.CurrentBorrowTotalY) + (s.billy == null ? 0 : s.billy.CurrentBorrowTotalY), CurrentBorrowQty = (s.billc == null ? 0 : s.billc.CurrentBorrowQty) + (s.billy == null ? 0 : s.billy.CurrentBorrowQty),
             CurrentLoanTotal = (s.billc == null ? 0 : s.billc.CurrentLoanTotal) + (s.billy == null ? 0 : s.billy.CurrentLoanTotal), CurrentLoanTotalY = (s.billc == null ? 0 : s.billc.CurrentLoanTotalY) + (s.billy == null ? 0 : s.billy.CurrentLoanTotalY), CurrentLoanQty = (s.billc == null ? 0 : s.billc.CurrentLoanQty) + (s.billy == null ? 0 : s.billy.CurrentLoanQty),
             YearBorrowTotal = (s.billc == null ? 0 : s.billc.YearBorrowTotal) + (s.billy == null ? 0 : s.billy.YearBorrowTotal), YearBorrowTotalY = (s.billc == null ? 0 : s.billc.YearBorrowTotalY) + (s.billy == null ? 0 : s.billy.YearBorrowTotalY), YearBorrowQty = (s.billc == null ? 0 : s.billc.YearBorrowQty) + (s.billy == null ? 0 : s.billy.YearBorrowQty),
             YearLoanTotal = (s.billc == null ? 0 : s.billc.YearLoanTotal) + (s.billy == null ? 0 : s.billy.YearLoanTotal), YearLoanTotalY = (s.billc == null ? 0 : s.billc.YearLoanTotalY) + (s.billy == null ? 0 : s.billy.YearLoanTotalY), YearLoanQty = (s.billc == null ? 0 : s.billc.YearLoanQty) + (s.billy == null ? 0 : s.billy.YearLoanQty),
         }).ToList();

            // Parent accounts are those with SonNum above 0; when end-level display is off they
            // are limited to levels ATypeGradeStart through ATypeGradeEnd.
            var parentNodes = atypeList.Where(s => s.SonNum > 0);
            if (!par.DisplayEndLevelAccount)
            {
                parentNodes= parentNodes.Where(s => s.Leveal >= par.ATypeGradeStart && s.Leveal <= par.ATypeGradeEnd);
            }
            // Deeper levels come first. The sums below read data directly, so this order only sets
            // the order of rows in list.
            parentNodes = parentNodes.OrderByDescending(s => s.Leveal);
            var list = new List<SupplementaryAccountingBalanceTableListDto>();
            foreach (var parentNode in parentNodes)
            {
                // A data row belongs under a parent when its TypeId starts with the parent's
                // TypeId. Each distinct currency and Bid/Pid/Did/Eid/Brid combination under the
                // parent gives one row. Example: children 000101 and 000102 of parent 0001, both
                // with Bid 5 and the same other keys, give a single parent row for Bid 5.
                var items = data.Where(s => s.TypeId.StartsWith(parentNode.TypeId)).GroupBy(s => new { s.Cid ,s.Bid,s.Pid,s.Did,s.Eid,s.Brid});
                var sumitem = items.Select(p => new SupplementaryAccountingBalanceTableListDto { UserCode = parentNode.UserCode, FullName = parentNode.FullName, TypeId = parentNode.TypeId, ParId = parentNode.ParId, SonNum = parentNode.SonNum, Type = parentNode.Type, Leveal = parentNode.Leveal, AtypeDirection = Convert.ToInt32(parentNode.Direction), Aid = parentNode.Id, Cid = p.Key.Cid, Bid = p.Key.Bid, Pid = p.Key.Pid, Did = p.Key.Did, Eid = p.Key.Eid, Brid = p.Key.Brid });
                list.AddRange(sumitem);
            }

            //父级的数据必须在子级计算完了之前不能执行，再遍历一次sondata,返回父级行进行汇总处理
            foreach (var parentNode in list)
            { var items = data.Where(s => s.TypeId.StartsWith(parentNode.TypeId) && s.Cid == parentNode.Cid && s.Bid == parentNode.Bid && s.Pid == parentNode.Pid && s.Did == parentNode.Did && s.Eid == parentNode.Eid && s.Brid == parentNode.Brid);
                // Each sum reads rows from data, never the other parent rows in list, so nested
                // levels are not added twice. This loop must run before data.Fill below, which
                // replaces negative totals with absolute values; summing afterwards would add
                // magnitudes instead of signed balances.
                parentNode.IniQty = items.Sum(p => p.IniQty);
                parentNode.IniTotal = items.Sum(p => p.IniTotal);
                parentNode.IniTotalY = items.Sum(p => p.IniTotalY);
                parentNode.CurrentBorrowTotal = items.Sum(p => p.CurrentBorrowTotal);
                parentNode.CurrentBorrowTotalY = items.Sum(p => p.CurrentBorrowTotalY);
                parentNode.CurrentBorrowQty = items.Sum(p => p.CurrentBorrowQty); 
                parentNode.CurrentLoanTotal = items.Sum(p => p.CurrentLoanTotal);
                parentNode.CurrentLoanTotalY = items.Sum(p => p.CurrentLoanTotalY);
                parentNode.CurrentLoanQty = items.Sum(p => p.CurrentLoanQty); 
                parentNode.YearBorrowTotal = items.Sum(p => p.YearBorrowTotal);
                parentNode.YearBorrowTotalY = items.Sum(p => p.YearBorrowTotalY);
                parentNode.YearBorrowQty = items.Sum(p => p.YearBorrowQty); 
                parentNode.YearLoanTotal = items.Sum(p => p.YearLoanTotal);
                parentNode.YearLoanTotalY = items.Sum(p => p.YearLoanTotalY);
                parentNode.YearLoanQty = items.Sum(p => p.YearLoanQty); 
            }
            // When SameDirection is set, balances keep the account's own direction even if
            // negative. Otherwise a negative balance is flipped to the opposite direction and
            // shown as positive.
            var isSelect = CacheFinancialParameterSetting.Data.SameDirection;
            //进行科目余额账汇总小计和总计的计算
            data.Fill(x =>
            {
                // Direction 1 follows AtypeDirection 1; any other AtypeDirection counts as -1.
                x.IniDirection = (x.AtypeDirection==1)?1:-1;
                x.EndDirection = (x.AtypeDirection == 1) ? 1 : -1;
                // End adds the period movement in the account's sign. With AtypeDirection 1,
                // IniTotal 100, CurrentBorrowTotal 30 and CurrentLoanTotal 50 give EndTotal 120;
                // with any other AtypeDirection the same figures give 80.
                x.EndQty = x.IniQty + ((x.AtypeDirection == 1) ? 1 : -1) * (x.CurrentLoanQty - x.CurrentBorrowQty);
                x.EndTotal = x.IniTotal + ((x.AtypeDirection == 1) ? 1 : -1) * (x.CurrentLoanTotal - x.CurrentBorrowTotal);
                x.EndTotalY = x.IniTotalY + ((x.AtypeDirection == 1) ? 1 : -1) * (x.CurrentLoanTotalY - x.CurrentBorrowTotalY);
                if (!isSelect)
                {
                    // Example with AtypeDirection 1: IniTotal -40 becomes 40 with IniDirection -1.
                    // Only IniTotal decides the flip; IniTotalY and IniQty are negated whatever
                    // their own sign.
                    if (x.IniTotal < 0)
                    {
                        x.IniDirection = (x.AtypeDirection == 1) ? -1 : 1;
                        x.IniTotal = Math.Abs(x.IniTotal);
                        x.IniTotalY = -1 * x.IniTotalY;
                        x.IniQty = -1 * x.IniQty;
                    }
                    if (x.EndTotal < 0)
                    {
                        x.EndDirection = (x.AtypeDirection == 1) ? -1 : 1;
                        x.EndTotal = Math.Abs(x.EndTotal);
                        x.EndTotalY = -1 * x.EndTotalY;
                        x.EndQty = -1 * x.EndQty;
                    }
                }
                // A zero quantity gives price 0 instead of a decimal DivideByZeroException. The
                // price uses the totals after any flip.
                x.IniPrice = x.IniQty != 0 ? x.IniTotal / x.IniQty : 0m;
                x.EndPrice = x.EndQty != 0 ? x.EndTotal / x.EndQty : 0m;

                // A zero total shows no direction; for example, IniTotal 0 gives IniDirection 0
                // even for an AtypeDirection 1 account.
                x.IniDirection = (x.IniTotal == 0) ? 0 : x.IniDirection;
                x.EndDirection = (x.EndTotal == 0) ? 0 : x.EndDirection;
            });
            // Parent rows get the same end-balance, direction and price rules, applied to the
            // signed sums taken above.
            list.Fill(x =>
            {
                x.IniDirection = (x.AtypeDirection == 1) ? 1 : -1;
                x.EndDirection = (x.AtypeDirection == 1) ? 1 : -1;
                x.EndQty = x.IniQty + ((x.AtypeDirection == 1) ? 1 : -1) * (x.CurrentLoanQty - x.CurrentBorrowQty);
                x.EndTotal = x.IniTotal + ((x.AtypeDirection == 1) ? 1 : -1) * (x.CurrentLoanTotal - x.CurrentBorrowTotal);
                x.EndTotalY = x.IniTotalY + ((x.AtypeDirection == 1) ? 1 : -1) * (x.CurrentLoanTotalY - x.CurrentBorrowTotalY);
                if (!isSelect)
                {
                    if (x.IniTotal < 0)
                    {
                        x.IniDirection = (x.AtypeDirection==1) ? -1 : 1;
                        x.IniTotal = Math.Abs(x.IniTotal);
                        x.IniTotalY = -1 * x.IniTotalY;
                        x.IniQty = -1 * x.IniQty;
                    }
                    if (x.EndTotal < 0)
                    {
                        x.EndDirection = (x.AtypeDirection == 1) ? -1 : 1;
                        x.EndTotal = Math.Abs(x.EndTotal);
                        x.EndTotalY = -1 * x.EndTotalY;
                        x.EndQty = -1 * x.EndQty;
                    }
                }
                x.IniPrice = x.IniQty != 0 ? x.IniTotal / x.IniQty : 0m;
                x.EndPrice = x.EndQty != 0 ? x.EndTotal / x.EndQty : 0m;
                x.IniDirection = (x.IniTotal == 0) ? 0 : x.IniDirection;
                x.EndDirection = (x.EndTotal == 0) ? 0 : x.EndDirection;
            });
            // Only rows of accounts without children (SonNum 0) enter the per-currency, per-type
            // subtotals. Opening and end values fold into one signed figure: direction -1 adds and
            // any other direction subtracts. Example: 100 at direction -1 and 30 at direction 1
            // give 70.
            var tableh = data.Where(p => p.SonNum == 0).GroupBy(p => new { p.Cid, p.Type}).Select(p => new SupplementaryAccountingBalanceTableListDto
            {
                
                Cid = p.Key.Cid,
                Type = p.Key.Type,
               
                IniQty = p.Sum(s => s.IniDirection == -1 ? s.IniQty : -s.IniQty),
                IniTotal = p.Sum(s => s.IniDirection == -1 ? s.IniTotal : -s.IniTotal),
                IniTotalY = p.Sum(s => s.IniDirection == -1 ? s.IniTotalY : -s.IniTotalY),
                CurrentBorrowTotal = p.Sum(s => s.CurrentBorrowTotal),
                CurrentBorrowTotalY = p.Sum(s => s.CurrentBorrowTotalY),
                CurrentBorrowQty = p.Sum(s => s.CurrentBorrowQty),
                CurrentLoanTotal = p.Sum(s => s.CurrentLoanTotal),
                CurrentLoanTotalY = p.Sum(s => s.CurrentLoanTotalY),
                CurrentLoanQty = p.Sum(s => s.CurrentLoanQty),
                YearBorrowTotal = p.Sum(s => s.YearBorrowTotal),
                YearBorrowTotalY = p.Sum(s => s.YearBorrowTotalY),
                YearBorrowQty = p.Sum(s => s.YearBorrowQty),
                YearLoanTotal = p.Sum(s => s.YearLoanTotal),
                YearLoanTotalY = p.Sum(s => s.YearLoanTotalY),
                YearLoanQty = p.Sum(s => s.YearLoanQty),
                EndQty = p.Sum(s => s.EndDirection == -1 ? s.EndQty : -s.EndQty),
                EndTotal = p.Sum(s => s.EndDirection == -1 ? s.EndTotal : -s.EndTotal),
                EndTotalY = p.Sum(s => s.EndDirection == -1 ? s.EndTotalY : -s.EndTotalY),
            }).ToList();
            // Grand totals per currency add the type subtotals with their signs; Type 7 matches
            // the total placeholders.
            var totalten = tableh.GroupBy(p => p.Cid).Select(p => new SupplementaryAccountingBalanceTableListDto
            {
                Cid = p.Key,
                Type = 7,
                IniQty = p.Sum(s => s.IniQty),
                IniTotal = p.Sum(s => s.IniTotal),
                IniTotalY = p.Sum(s => s.IniTotalY),
                CurrentBorrowTotal = p.Sum(s => s.CurrentBorrowTotal),
                CurrentBorrowTotalY = p.Sum(s => s.CurrentBorrowTotalY),
                CurrentBorrowQty = p.Sum(s => s.CurrentBorrowQty),
                CurrentLoanTotal = p.Sum(s => s.CurrentLoanTotal),
                CurrentLoanTotalY = p.Sum(s => s.CurrentLoanTotalY),
                CurrentLoanQty = p.Sum(s => s.CurrentLoanQty),
                YearBorrowTotal = p.Sum(s => s.YearBorrowTotal),
                YearBorrowTotalY = p.Sum(s => s.YearBorrowTotalY),
                YearBorrowQty = p.Sum(s => s.YearBorrowQty),
                YearLoanTotal = p.Sum(s => s.YearLoanTotal),
                YearLoanTotalY = p.Sum(s => s.YearLoanTotalY),
                YearLoanQty = p.Sum(s => s.YearLoanQty),
                EndQty = p.Sum(s => s.EndQty),
                EndTotal = p.Sum(s => s.EndTotal),
                EndTotalY = p.Sum(s => s.EndTotalY),
            }).ToList();
            //表头与明细对比进行空数据填充
            var tablehe = emptySumList.Join(tableh,
                    main => new { main.Cid, main.Type },
                    item => new { item.Cid, item.Type },
                    (main, item) => new { main, item }).Where(a => a.main.SortId == 10000000)
                .Select(a=>new SupplementaryAccountingBalanceTableListDto
                {
                    SortId =a.main.SortId,
                    Cid=a.main.Cid,
                    Type=a.main.Type,
                    UserCode=a.main.UserCode,
                    IniTotal = a.item == null ? 0m : a.item.IniTotal, IniTotalY = a.item == null ? 0m : a.item.IniTotalY, IniQty = a.item == null ? 0m : a.item.IniQty,
                    CurrentBorrowTotal = a.item == null ? 0 : a.item.CurrentBorrowTotal, CurrentBorrowTotalY = a.item == null ? 0 : a.item.CurrentBorrowTotalY, CurrentBorrowQty = a.item == null ? 0 : a.item.CurrentBorrowQty,
                    CurrentLoanTotal = a.item == null ? 0 : a.item.CurrentLoanTotal, CurrentLoanTotalY = a.item == null ? 0 : a.item.CurrentLoanTotalY, CurrentLoanQty = a.item == null ? 0 : a.item.CurrentLoanQty,
                    YearBorrowTotal = a.item == null ? 0 : a.item.YearBorrowTotal, YearBorrowTotalY = a.item == null ? 0 : a.item.YearBorrowTotalY, YearBorrowQty = a.item == null ? 0 : a.item.YearBorrowQty,
                    YearLoanTotal = a.item == null ? 0 : a.item.YearLoanTotal, YearLoanTotalY = a.item == null ? 0 : a.item.YearLoanTotalY, YearLoanQty = a.item == null ? 0 : a.item.YearLoanQty,
                    EndTotal = a.item == null ? 0 : a.item.EndTotal, EndTotalY = a.item == null ? 0 : a.item.EndTotalY, EndQty = a.item == null ? 0 : a.item.EndQty
                });
            // As with the subtotals just before, this is an inner join with the placeholders, so a
            // currency or type with no child-less rows gets no total or subtotal row. The
            // placeholder supplies the SortId and the label.
            var tablehehetotalc = emptySumList.Join(totalten,
                    main => new { main.Cid, main.Type },
                    item => new { item.Cid, item.Type },
                    (main, item) => new { main, item }).Where(a => a.main.SortId == 10000010)
                .Select(a => new SupplementaryAccountingBalanceTableListDto
                {
                    SortId = a.main.SortId,
                    Cid = a.main.Cid,
                    Type = a.main.Type,
                    UserCode = a.main.UserCode,
                    IniTotal = a.item == null ? 0m : a.item.IniTotal, IniTotalY = a.item == null ? 0m : a.item.IniTotalY, IniQty = a.item == null ? 0m : a.item.IniQty,
                    CurrentBorrowTotal = a.item == null ? 0 : a.item.CurrentBorrowTotal, CurrentBorrowTotalY = a.item == null ? 0 : a.item.CurrentBorrowTotalY, CurrentBorrowQty = a.item == null ? 0 : a.item.CurrentBorrowQty,
                    CurrentLoanTotal = a.item == null ? 0 : a.item.CurrentLoanTotal, CurrentLoanTotalY = a.item == null ? 0 : a.item.CurrentLoanTotalY, CurrentLoanQty = a.item == null ? 0 : a.item.CurrentLoanQty,
                    YearBorrowTotal = a.item == null ? 0 : a.item.YearBorrowTotal, YearBorrowTotalY = a.item == null ? 0 : a.item.YearBorrowTotalY, YearBorrowQty = a.item == null ? 0 : a.item.YearBorrowQty,
                    YearLoanTotal = a.item == null ? 0 : a.item.YearLoanTotal, YearLoanTotalY = a.item == null ? 0 : a.item.YearLoanTotalY, YearLoanQty = a.item == null ? 0 : a.item.YearLoanQty,
                    EndTotal = a.item == null ? 0 : a.item.EndTotal, EndTotalY = a.item == null ? 0 : a.item.EndTotalY, EndQty = a.item == null ? 0 : a.item.EndQty
                });
            // Subtotal and total rows, still holding signed sums.
            var data2 = tablehe.Union(tablehehetotalc).ToList();
            var data3 = data2.Fill(x =>
            {
                // These rows always have negative totals made positive, whatever SameDirection
                // says. A positive sum means the direction -1 side dominated, and the row keeps
                // -1. A negative sum is flipped using AtypeDirection, which these rows are built
                // without, so it holds its type's default. Example: IniTotal -50 becomes 50, and
                // IniTotalY and IniQty change sign.
                x.IniDirection = x.IniTotal < 0 ? 1 : -1;
                x.EndDirection = x.EndTotal < 0 ? 1 : -1;
                if (x.IniTotal < 0)
                {
                    x.IniDirection  = (x.AtypeDirection == 1) ? -1 : 1;
                    x.IniTotal = Math.Abs(x.IniTotal);
                    x.IniTotalY = -1 * x.IniTotalY;
                    x.IniQty = -1 * x.IniQty;
                }
                if (x.EndTotal < 0)
                {
                    x.EndDirection = (x.AtypeDirection == 1) ? -1 : 1;
                    x.EndTotal = Math.Abs(x.EndTotal);
                    x.EndTotalY = -1 * x.EndTotalY;
                    x.EndQty = -1 * x.EndQty;
                }
                // Same zero-quantity price and zero-total direction rules as for the detail rows.
                x.IniPrice = x.IniQty != 0 ? x.IniTotal / x.IniQty : 0m;
                x.EndPrice = x.EndQty != 0 ? x.EndTotal / x.EndQty : 0m;
                x.IniDirection = (x.IniTotal == 0) ? 0 : x.IniDirection;
                x.EndDirection = (x.EndTotal == 0) ? 0 : x.EndDirection;
            });
            //明细汇总级数不为0,进行筛选
            Expression<Func<SupplementaryAccountingBalanceTableListDto, bool>> where = PredicateBuilder.True<SupplementaryAccountingBalanceTableListDto>();
            // The level range applies only to detail and parent rows; subtotal and total rows are
            // added after filtering.
            if (!par.DisplayEndLevelAccount)
            {
                where= where.And(s => s.Leveal >= par.ATypeGradeStart && s.Leveal <= par.ATypeGradeEnd);
            }
            if (!par.ShowAccountsWithoutData||!par.ShowAccountsWithTotalData)
            {
                // Hiding accounts without movement keeps rows with any nonzero current or year
                // total. Hiding empty accounts also keeps rows whose only nonzero value is the
                // opening total. With both hidden, the movement test alone decides, since it
                // implies the other.
                if (!par.ShowAccountsWithTotalData)
                {
                    where = where.And(s =>s.CurrentBorrowTotal != 0 || s.CurrentLoanTotal != 0 || s.YearBorrowTotal != 0 || s.YearLoanTotal != 0);
                }
                if (!par.ShowAccountsWithoutData)
                {
                    where = where.And(s =>s.IniTotal != 0||s.CurrentBorrowTotal != 0 || s.CurrentLoanTotal != 0 || s.YearBorrowTotal != 0 || s.YearLoanTotal != 0);
                }
            }
            // Detail and parent rows are filtered in memory with the compiled predicate. The year
            // totals it tests are cleared only after this step.
            var resultdata = data.Union(list).Where(where.Compile()).ToList();
            //联查并填充辅助明细
            if (par.CheckBtype)resultdata.SetFullName(s => s.Bid, s => s.bfullname, BasType.Btype);
            if (par.CheckPtype)resultdata.SetFullName(s => s.Pid, s => s.pfullname, BasType.Ptype);
            if (par.CheckDepartment)resultdata.SetFullName(s => s.Did, s => s.dfullname, BasType.Dtype);
            if (par.CheckEmployee)resultdata.SetFullName(s => s.Eid, s => s.efullname, BasType.Etype);
            if (par.CheckBrand)resultdata.SetFullName(s => s.Brid, s => s.brfullname, BasType.PP);
            // Orders by currency, type, account code, then the looked-up names, so the renumbering
            // below follows this order.
            resultdata = resultdata.OrderBy(s => s.Cid).ThenBy(s => s.Type).ThenBy(s => s.UserCode).ThenBy(s => s.bfullname).ThenBy(s => s.pfullname).ThenBy(s => s.dfullname).ThenBy(s => s.efullname).ThenBy(s => s.brfullname).ToList();
            // SortId is renumbered from 1 across all currencies, replacing the account SortId. It
            // stays below the placeholder values 10000000 and 10000010 unless there are that many
            // rows.
            int sortId = 1;
            resultdata.Fill(x =>
            {
                x.SortId = sortId++;
                // Year totals are cleared on detail and parent rows only; subtotal and total rows
                // in data3 keep theirs.
                x.YearBorrowTotal = 0m;
                x.YearBorrowTotalY = 0m;
                x.YearBorrowQty = 0m;
                x.YearLoanTotal = 0m;
                x.YearLoanTotalY = 0m;
                x.YearLoanQty = 0m;
            });

            // Within each currency and type, detail rows come first and the subtotal row (SortId
            // 10000000) comes last. The Type 7 total row follows all types of its currency.
            resultdata =  resultdata.Union(data3).OrderBy(s => s.Cid).ThenBy(s => s.Type).ThenBy(s => s.SortId).ToList();
            return resultdata;
        }
    }
}
