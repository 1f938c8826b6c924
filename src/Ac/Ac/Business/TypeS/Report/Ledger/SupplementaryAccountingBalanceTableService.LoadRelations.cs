/*
 * Rolls detail rows up per Cid and copies those totals onto selected rows of the models list,
 * producing a sorted report result. The itemData rows are summed by Cid into aggregate rows tagged
 * with Type 7. These are inner-joined to models on Cid and Type, and only models rows whose SortId
 * is 10000000 or 10000010 are kept. Each kept row becomes a fresh DTO that takes its identity
 * fields from the models row and its amounts from the aggregate. A single pass then turns negative
 * opening and closing totals into positive amounts with a direction flag and derives unit prices,
 * and the list is finally ordered by UserCode.
 */
using Ac.Model.Report;
using Ac.Model.S3;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Ac.Business.TypeS.Report.Ledger
{
    public partial class SupplementaryAccountingBalanceTableService : Ac.IBusiness.Report.Ledger.ISupplementaryAccountingBalanceTableService
    {

        /// <summary>
        /// Neither input sequence is modified; every returned row is a new object. If itemData is
        /// empty, or no models row has Type 7 with a matching Cid and one of the two SortId values,
        /// Data is an empty list. Each models row matches at most one aggregate because the
        /// grouping leaves one aggregate per Cid.
        /// </summary>
        public EvalResult<IEnumerable<Model.Report.SupplementaryAccountingBalanceTableListDto>> LoadRelations(IEnumerable<Model.Report.SupplementaryAccountingBalanceTableListDto> models, IEnumerable<Model.Report.SupplementaryAccountingBalanceTableListDto> itemData)
        {

            // Grouping is by Cid alone, so each aggregate sums every itemData row with that Cid
            // whatever its own Type; for example two rows with Cid 12 and IniQty 3 and 5 give one
            // row with Cid 12 and IniQty 8.
            var temp = (from t in itemData
                        group t by new { t.Cid } into r
                        select new Model.Report.SupplementaryAccountingBalanceTableListDto()
                        {
                            // The fixed Type means the join below pairs aggregates only with
                            // models rows whose Type is 7.
                            Cid = r.Key.Cid,
                            Type = 7,
                            IniQty = r.Sum(s => s.IniQty),
                            IniTotal = r.Sum(s => s.IniTotal),
                            IniTotalY = r.Sum(s => s.IniTotalY),
                            CurrentBorrowTotal = r.Sum(s => s.CurrentBorrowTotal),
                            CurrentBorrowTotalY = r.Sum(s => s.CurrentBorrowTotalY),
                            CurrentBorrowQty = r.Sum(s => s.CurrentBorrowQty),
                            CurrentLoanTotal = r.Sum(s => s.CurrentLoanTotal),
                            CurrentLoanTotalY = r.Sum(s => s.CurrentLoanTotalY),
                            CurrentLoanQty = r.Sum(s => s.CurrentLoanQty),

                            YearBorrowTotal = r.Sum(s => s.YearBorrowTotal),
                            YearBorrowTotalY = r.Sum(s => s.YearBorrowTotalY),
                            YearBorrowQty = r.Sum(s => s.YearBorrowQty),

                            YearLoanTotal = r.Sum(s => s.YearLoanTotal),
                            YearLoanTotalY = r.Sum(s => s.YearLoanTotalY),
                            YearLoanQty = r.Sum(s => s.YearLoanQty),

                            EndQty = r.Sum(s => s.EndQty),
                            EndTotal = r.Sum(s => s.EndTotal),
                            EndTotalY = r.Sum(s => s.EndTotalY),

                        }).ToList();
            // The join is inner, so models rows with no aggregate for their Cid are dropped.
            // Result rows carry only SortId, Cid, Type and UserCode from the models row plus the
            // summed amounts; every other DTO field keeps its default value.
            var myitemData = (from main in models
                              join item in temp on new { main.Cid, main.Type } equals new { item.Cid, item.Type }
                              select new { main = main, item = item })
                          .Where((a) => { return a.main.SortId == 10000000; })
                          .Select((a) => { return new Model.Report.SupplementaryAccountingBalanceTableListDto() { SortId = a.main.SortId, Cid = a.main.Cid, Type = a.main.Type, UserCode = a.main.UserCode, IniTotal = a.item == null ? 0 : a.item.IniTotal, IniTotalY = a.item == null ? 0 : a.item.IniTotalY, IniQty = a.item == null ? 0 : a.item.IniQty, CurrentBorrowTotal = a.item == null ? 0 : a.item.CurrentBorrowTotal, CurrentBorrowTotalY = a.item == null ? 0 : a.item.CurrentBorrowTotalY, CurrentBorrowQty = a.item == null ? 0 : a.item.CurrentBorrowQty, CurrentLoanTotal = a.item == null ? 0 : a.item.CurrentLoanTotal, CurrentLoanTotalY = a.item == null ? 0 : a.item.CurrentLoanTotalY, CurrentLoanQty = a.item == null ? 0 : a.item.CurrentLoanQty, YearBorrowTotal = a.item == null ? 0 : a.item.YearBorrowTotal, YearBorrowTotalY = a.item == null ? 0 : a.item.YearBorrowTotalY, YearBorrowQty = a.item == null ? 0 : a.item.YearBorrowQty, YearLoanTotal = a.item == null ? 0 : a.item.YearLoanTotal, YearLoanTotalY = a.item == null ? 0 : a.item.YearLoanTotalY, YearLoanQty = a.item == null ? 0 : a.item.YearLoanQty, EndTotal = a.item == null ? 0 : a.item.EndTotal, EndTotalY = a.item == null ? 0 : a.item.EndTotalY, EndQty = a.item == null ? 0 : a.item.EndQty }; }).ToList();
            // Rows with SortId 10000010 are built the same way and appended after the 10000000
            // rows; this order only lasts until the sort at the end.
            myitemData.AddRange((from main in models
                                 join item in temp on new { main.Cid, main.Type } equals new { item.Cid, item.Type }
                                 select new { main = main, item = item })
                    .Where((a) => { return a.main.SortId == 10000010; })
                    .Select((a) => { return new Model.Report.SupplementaryAccountingBalanceTableListDto() { SortId = a.main.SortId, Cid = a.main.Cid, Type = a.main.Type, UserCode = a.main.UserCode, IniTotal = a.item == null ? 0 : a.item.IniTotal, IniTotalY = a.item == null ? 0 : a.item.IniTotalY, IniQty = a.item == null ? 0 : a.item.IniQty, CurrentBorrowTotal = a.item == null ? 0 : a.item.CurrentBorrowTotal, CurrentBorrowTotalY = a.item == null ? 0 : a.item.CurrentBorrowTotalY, CurrentBorrowQty = a.item == null ? 0 : a.item.CurrentBorrowQty, CurrentLoanTotal = a.item == null ? 0 : a.item.CurrentLoanTotal, CurrentLoanTotalY = a.item == null ? 0 : a.item.CurrentLoanTotalY, CurrentLoanQty = a.item == null ? 0 : a.item.CurrentLoanQty, YearBorrowTotal = a.item == null ? 0 : a.item.YearBorrowTotal, YearBorrowTotalY = a.item == null ? 0 : a.item.YearBorrowTotalY, YearBorrowQty = a.item == null ? 0 : a.item.YearBorrowQty, YearLoanTotal = a.item == null ? 0 : a.item.YearLoanTotal, YearLoanTotalY = a.item == null ? 0 : a.item.YearLoanTotalY, YearLoanQty = a.item == null ? 0 : a.item.YearLoanQty, EndTotal = a.item == null ? 0 : a.item.EndTotal, EndTotalY = a.item == null ? 0 : a.item.EndTotalY, EndQty = a.item == null ? 0 : a.item.EndQty }; }).ToList());
            // Both names refer to the same list, so ForEach edits the new rows in place.
            var myData = myitemData;
            myData.ForEach((x) =>
            {
                // A provisional direction of 1 for a negative total and -1 otherwise; the negative
                // case is replaced just below, so in effect non-negative totals start at -1.
                x.IniDirection = x.IniTotal < 0 ? (1) : (-1);
                x.EndDirection = x.EndTotal < 0 ? (1) : (-1);
                // A negative opening total takes its direction from AtypeDirection (1 gives -1,
                // any other value gives 1) and is stored as its absolute value, while IniTotalY
                // and IniQty flip sign; for example -500, -80 and -10 become 500, 80 and 10.
                if (x.IniTotal < 0)
                {
                    x.IniDirection = x.AtypeDirection == 1 ? -1 : 1;
                    x.IniTotal = Math.Abs(x.IniTotal);
                    x.IniTotalY = (-1) * x.IniTotalY;
                    x.IniQty = (-1) * x.IniQty;
                }
                // Closing balances get the same treatment as opening ones, independently, so one
                // row can have a negative opening and a positive closing total.
                if (x.EndTotal < 0)
                {
                    x.EndDirection = x.AtypeDirection == 1 ? -1 : 1;
                    x.EndTotal = Math.Abs(x.EndTotal);
                    x.EndTotalY = (-1) * x.EndTotalY;
                    x.EndQty = (-1) * x.EndQty;
                }
                // Price is computed after the sign flips, e.g. 500 / 10 = 50; a zero quantity
                // yields 0 instead of dividing by zero.
                x.IniPrice = (x.IniQty != 0) ? Convert.ToDecimal(x.IniTotal) / Convert.ToDecimal(x.IniQty) : 0;
                x.EndPrice = (x.EndQty != 0) ? Convert.ToDecimal(x.EndTotal) / Convert.ToDecimal(x.EndQty) : 0;
                // A zero total ends with direction 0, overriding the -1 set above.
                x.IniDirection = x.IniTotal == 0 ? 0 : x.IniDirection;
                x.EndDirection = x.EndTotal == 0 ? 0 : x.EndDirection;
            });
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, int> slamKeySelector = s => s.Cid;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, int> slamKeySelector2 = s => s.Type;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, string> nameKeySelector = s => s.UserCode;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, string> bfullnameKeySelector = s => s.bfullname;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, string> pfullnameKeySelector = s => s.pfullname;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, string> dfullnameKeySelector = s => s.dfullname;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, string> efullnameKeySelector = s => s.efullname;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, string> brfullnameKeySelector = s => s.brfullname;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, int> SlamKeySelector = s => s.Cid;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, int> TypekeySelector = s => s.Type;
            System.Func<Model.Report.SupplementaryAccountingBalanceTableListDto, int> sortIdKeySelector = s => s.SortId;
            // Orders by Cid, then Type, then SortId, giving the tiebreak order for the final sort.
            myData = (myData.OrderBy(slamKeySelector).ThenBy(SlamKeySelector).ThenBy(TypekeySelector).ThenBy(sortIdKeySelector)).ToList();
            // OrderBy is a stable sort, so rows with equal UserCode keep the Cid, Type and SortId
            // order from the previous step.
            return new EvalResult<IEnumerable<Model.Report.SupplementaryAccountingBalanceTableListDto>>() { Data = myData.OrderBy(nameKeySelector).ToList() };


        }
    }
}
