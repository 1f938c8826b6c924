/*
 * Runs a stored procedure for the balance table and reshapes its rows in memory. Query maps the
 * last result set to DTOs, adds an empty row for each active currency that has none, and sorts the
 * rows by their seven key ids. It then rewrites their loan, borrow and opening figures, builds
 * key-only summary rows at the Pid and Did levels, and merges and sorts those summary rows. One
 * sortId counter runs through both passes.
 */
using Ac.IBusiness.Report.Ledger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ac.Model.Report;
using SqlSugar;
using Models;
namespace Ac.Business.TypeS.Report.Ledger
{

    public  partial class  SupplementaryAccountingBalanceTableService : ISupplementaryAccountingBalanceTableService
    {
       /// <summary>
       /// 查询
       /// </summary>
      public List<SupplementaryAccountingBalanceTableListDto> Query(SupplementaryAccountingBalanceTableQry reqQry)
        {
            // Shared by both ForEach passes: with five non-null detail rows these take 0 to 4, and
            // the first summary row takes 5.
            int sortId = 0;
            int ymB = reqQry.BeginYearMonth.AsInt();

            // ibll is a class field, and the calls on it run in the order Clear, Invoke,
            // ExecObject.
            ibll.Clear();
            ibll.Invoke("usp_Ac_Rpt_SupplementaryAccountingBalanceTable",
                    new
                    {
                        cid = reqQry.Cid,
                        yearMonth = reqQry.YearMonth,
                        beginYearMonth = reqQry.BeginYearMonth,
                        endYearMonth = reqQry.EndYearMonth,
                        bllTop = reqQry.bllTop,
                        guiV=reqQry.guiV,
                        oprSys= reqQry.OprSys
                    });

            DataSet ds = (DataSet)ibll.ExecObject();

            // Only the final result set is mapped. With no tables the index is -1 and the lookup
            // throws.
            DataTable dt = ds.Tables[ds.Tables.Count - 1];


            var rets = dt.DataTableToList<SupplementaryAccountingBalanceTableListDto>();

            //添加币别
            var allCridList = tool.Db.Queryable<Ac_Bas_Currency_Dto>().Where(z => z.IsDelete == 0 && z.IsStop == 0).ToList()
                 .Select(p => p.cid).ToList();
            // -1 goes first so that a row with Cid -1 is always present after the loop. Distinct
            // keeps the first occurrence, so an id of -1 is not listed twice.
            allCridList.Insert(0, -1);
            allCridList = allCridList.Distinct().ToList();
            // A placeholder row sets only Cid, leaving every other key and amount at its default.
            allCridList.ForEach(p =>
            {
                if (rets.Where(z => z.Cid == p).Count() == 0)
                {
                    rets.Add(new SupplementaryAccountingBalanceTableListDto() { Cid = p });
                }
            });

            // Active accounts in Number, id order; used below to look up each row's Direction.
            var items = tool.Db.Queryable<Ac_Bas_Account_Dto>().Where(z => z.IsDelete == 0 && z.IsStop == 0).OrderBy("Number asc,id asc")
                     .Select(p => p).ToList();

            var Types = items.GroupBy(p => new { p.Type }).Select(p => p.Key.Type).ToList();

            // Deferred query over rets, so each later GroupJoin rebuilds these key objects.
            var AccountGroup = rets.GroupBy(s => new { s.Cid, s.Aid, s.Bid, s.Pid, s.Did, s.Eid, s.Brid }).Select(p => new SupplementaryAccountingBalanceTableListDto { Cid = p.Key.Cid, Aid = p.Key.Aid
             , Bid = p.Key.Bid, Pid = p.Key.Pid, Did = p.Key.Did, Eid = p.Key.Eid, Brid=p.Key.Brid});
            // Every key came from rets, so this left join returns each rets row once, sorted by
            // the seven keys. These are the original objects, so the loop below changes the rets
            // rows themselves.
            var AccountTb = AccountGroup.GroupJoin(rets,
                m => new { m.Cid, m.Aid, m.Bid, m.Pid, m.Did, m.Eid,m.Brid },
                a1 => new { a1.Cid, a1.Aid, a1.Bid, a1.Pid, a1.Did, a1.Eid, a1.Brid},
                (m, tb1) => new { m, tb1 }
                )
             .SelectMany(a => a.tb1.DefaultIfEmpty(), (a, inif) => new { a, inif })
             .OrderBy(a => a.a.m.Cid).ThenBy(a => a.a.m.Aid).ThenBy(a => a.a.m.Bid).ThenBy(a => a.a.m.Pid)
             .ThenBy(a => a.a.m.Did).ThenBy(a => a.a.m.Eid).ThenBy(a => a.a.m.Brid).Select(p => p.inif).ToList();
           

            // The condition ignores the row, so this copies every row's key and BeginQty or yields
            // an empty list. ToList captures the values before the loop overwrites them.
            var beginQtys = AccountTb.Where(p => ymB > reqQry.dataArTime.OpenTime.AsInt()).Select(p => new { p.Cid, p.Aid, p.Bid, p.Pid, p.Did, p.Eid, p.Brid, p.BeginQty }).ToList();

            AccountTb.ForEach(p =>
           {

               if (p == null)
               {
                   return;
               }
               p.SortId = sortId++;
               if (reqQry.ByMonth)
               {
                   // Opening quantity is the year loan quantity minus the year borrow quantity.
                   // Period totals are copied from the year totals.
                   p.BeginQty = p.YearLoanQty - p.YearBorrowQty;
                   p.LoanTotal = p.YearLoanTotal;
                   p.LoanTotalY = p.YearLoanTotalY;
                   p.BorrowTotal = p.YearBorrowTotal;
                   p.BorrowTotalY = p.YearBorrowTotalY;
               }
               else
               {
                   // Only the net side is kept: YearLoanTotal 500 and YearBorrowTotal 200 give
                   // LoanTotal 300 and BorrowTotal 0. The Y amounts follow the branch chosen by
                   // the non-Y totals.
                   if (p.YearLoanTotal >= p.YearBorrowTotal)
                   {
                       p.LoanTotal = p.YearLoanTotal - p.YearBorrowTotal;
                       p.LoanTotalY = p.YearLoanTotalY - p.YearBorrowTotalY;
                       p.BorrowTotal = 0;
                       p.BorrowTotalY = 0;
                   }
                   else
                   {
                       p.LoanTotal = 0;
                       p.LoanTotalY = 0;
                       p.BorrowTotal = p.YearBorrowTotal - p.YearLoanTotal;
                       p.BorrowTotalY = p.YearBorrowTotalY - p.YearLoanTotalY;
                   }
               }
               p.YearBorrowTotal = 0;
               p.YearBorrowTotalY = 0;
               p.YearBorrowQty = 0;
               p.YearLoanTotal = 0;
               p.YearLoanTotalY = 0;
               p.YearLoanQty = 0;
               // Resets BeginQty to the captured value of the first row with the same seven keys,
               // replacing any by-month value set above.
               if (ymB > reqQry.dataArTime.OpenTime.AsInt())
               {
                   //取上一月要加
                   p.BeginQty = beginQtys.Where(z => z.Cid == p.Cid && z.Aid == p.Aid && z.Bid == p.Bid && z.Pid == p.Pid && z.Did == p.Did && z.Eid == p.Eid && z.Brid == p.Brid).Select(z => z.BeginQty).FirstOrDefault();
               }

               // If no account has this id, Direction is left unchanged.
               var fs = items.Where(z => z.Id == p.Aid).FirstOrDefault();

               if (fs != null)
               {
                   p.Direction = fs.Direction;
               }



           });
            var droots = AccountTb.Where(p => p.Aid!=0).ToList();
           

            // Key-only rows, one per Cid, Aid, Bid and Pid, for rows that have a Pid but no Did,
            // Eid or Brid. Their amounts stay at their defaults.
            var pRoots = droots.Where(p => p.Pid > 0 && p.Did == 0 && p.Eid == 0 && p.Brid == 0).GroupBy(p => new { p.Cid, p.Aid,p.Bid,p.Pid }, (p, mm) => new SupplementaryAccountingBalanceTableListDto
            {
                Cid = p.Cid,
                Aid = p.Aid,Bid= p.Bid,
                Pid = p.Pid,
                Did = 0,
                Eid = 0,
                Brid = 0
            });

            var dRoots = droots.Where(p => p.Did > 0 && p.Eid == 0 && p.Brid == 0).GroupBy(p => new { p.Cid, p.Aid, p.Bid, p.Pid,p.Did, }, (p, mm) => new SupplementaryAccountingBalanceTableListDto
            {
                Cid = p.Cid,
                Aid = p.Aid,
                Bid = p.Bid,
                Pid = p.Pid,
                Did = p.Did,
                Eid = 0,
                Brid = 0
            });
            // For each distinct key this gives the matching Pid-level row, whose Did is 0, or
            // null. One summary object repeats for every key that shares the five values.
            var adRoots = AccountGroup.GroupJoin(pRoots,
                m => new { m.Cid, m.Aid, m.Bid, m.Pid,m.Did },
                a1 => new { a1.Cid, a1.Aid, a1.Bid, a1.Pid, a1.Did },
                (m, tb1) => new { m, tb1 })
                .SelectMany(a => a.tb1.DefaultIfEmpty(), (a, inif) => new { a, inif })
                .OrderBy(p => p.a.m.Cid).ThenBy(p => p.a.m.Aid).ThenBy(p => p.a.m.Bid).ThenBy(p => p.a.m.Pid).ThenBy(p => p.a.m.Did).Select(s=>s.inif).ToList();
                var aRoots = AccountGroup.GroupJoin(dRoots,
                 m => new { m.Cid, m.Aid, m.Bid, m.Pid, m.Did },
                 a1 => new { a1.Cid, a1.Aid, a1.Bid, a1.Pid, a1.Did },
                 (m, tb1) => new { m, tb1 })
                .SelectMany(a => a.tb1.DefaultIfEmpty(), (a, inif) => new { a, inif })
                .OrderBy(p => p.a.m.Cid).ThenBy(p => p.a.m.Aid).ThenBy(p => p.a.m.Bid).ThenBy(p => p.a.m.Pid).ThenBy(p => p.a.m.Did).ThenBy(p => p.a.m.Eid).Select(s => s.inif).ToList();
            // Keeps each aRoots entry once and drops any entry equal to one in adRoots, as judged
            // by the DTO's equality.
            var aRootsSet = aRoots.Except(adRoots);

            // Nulls from the left joins are removed, but repeats from adRoots stay.
            var itemAll = adRoots.Concat(aRootsSet).Where(p => p != null)
                .OrderBy(p => p.Cid).ThenBy(p => p.Aid).ThenBy(p => p.Bid).ThenBy(p => p.Pid).ThenBy(p => p.Did).ThenBy(p => p.Eid).ThenBy(p => p.Brid).ToList();

            // Summary rows continue the numbering after the detail rows.
            itemAll.ForEach(p =>
            {
                p.SortId = sortId++;
                p.YearBorrowTotal = 0;
                p.YearBorrowTotalY = 0;
                p.YearBorrowQty = 0;
                p.YearLoanTotal = 0;
                p.YearLoanTotalY = 0;
                p.YearLoanQty = 0;
            });


            // The list holds only the summary rows; the detail rows adjusted above are not in it.
            return itemAll;
        }
    }
}
