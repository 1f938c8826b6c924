/*
 * Builds a subsidiary ledger for one account. It first forms an opening row from the finance init
 * tables plus vouchers dated before the start date. It then reads the period's voucher lines in
 * date order and chains them so each line carries the running balance, quantity and unit price.
 * Month-total and year-to-date rows are added, every row is sorted by currency, year, month and
 * SortId, and signs and directions are set for display. GetPageList must run first because it sets
 * the shared fields (par, Atype, currencyList, openYear) that every private query and calculation
 * reads. Print repeats this for many accounts.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Print.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.System.Print;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.Business.Core.Bill;
using Ac.Business.TypeS.Extension;
using Ac.Core.Cache;
using Ac.Model.Enum.Report;
using Ac.Model.Report.Init;
using Ac.Model.S3.Enum;


namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// All per-request data lives in instance fields that each GetPageList call overwrites, so the
    /// rows returned depend on calls not overlapping on one instance.
    /// </summary>
    public class SubsidiaryLedgerListService : ISubsidiaryLedgerListService
    {
        /// <summary>
        /// Query parameters of the current call; every SQL builder reads Sid, Cid, BookFormats, the
        /// date range and the auxiliary filters from here.
        /// </summary>
        private SubsidiaryLedgerListQueryParams par;
        /// <summary>
        /// Final ordered rows, assigned at the end of SumProcessing and returned by GetPageList.
        /// </summary>
        private List<SubsidiaryLedgerListDto> result;
        /// <summary>
        /// Indexed by the voucher's Type cast to int, so types 1 to 4 get a prefix and index 0
        /// gives an empty one; any other Type value would throw in LineProcessing.
        /// </summary>
        private readonly string[] VoucherType = new string[]{"","记","收","付","转" };
        /// <summary>
        /// Account being reported. Direction chooses which side raises the balance (true: loan
        /// minus borrow). SonNum above 0 makes every query cover all leaf accounts whose TypeId
        /// starts with this account's TypeId.
        /// </summary>
        private Ac_Bas_Account_Dto Atype;
        /// <summary>
        /// Loaded from CacheCurrency.Data on the first GetPageList of this instance and kept
        /// afterwards; it decides which currencies get an opening row in multi-currency mode.
        /// </summary>
        List<Ac_Bas_Currency_Dto> currencyList;
        /// <summary>
        /// Fiscal year of the start-using period, or 0 when there is none. Year-to-date rows in
        /// this year also carry the opening row's borrow and loan amounts.
        /// </summary>
        int openYear = 0;

        public List<SubsidiaryLedgerListDto> GetPageList(SubsidiaryLedgerListQueryParams par)
        {
            // Stored before anything else because every later step reads the parameters from the
            // field rather than from an argument.
            this.par = par;
            if (this.currencyList == null)
            {
                this.currencyList = CacheCurrency.Data;
            }
            // Every query builder reads Atype's Id, TypeId, SonNum or Direction, so the account
            // must be resolved and checked for null before DataProcessing runs.
            this.Atype = DbManger.Queryable<Ac_Bas_Account_Db>().First(p => p.Id == par.Aid).Mapping<Ac_Bas_Account_Dto>();

            if (Atype == null)
            {
                throw new Exception("科目不存在");
            }

            // The null-conditional falls back to 0 when no start period exists, so no report year
            // will match openYear.
            this.openYear=  PeriodService.GetStartUsingPeroidInfo(par.Sid)?.FYear ?? 0;

            DataProcessing();
            return result;
        }

        /// <summary>
        /// Chains every voucher line to the one before it, and the first line to the opening row,
        /// so balances accumulate. Example with Direction false: opening Total 100, a line with
        /// BorrowTotal 30 gives 130, then a line with LoanTotal 50 gives 80.
        /// </summary>
        private void DataProcessing()
        {
            List<SubsidiaryLedgerListDto> initData = GetInitData();
            
            List<SubsidiaryLedgerListDto> currentData = GetBillCurrentData();

            List<SubsidiaryLedgerListDto> list = new List<SubsidiaryLedgerListDto>();

            // With all currencies in multi-currency format, each currency keeps its own balance
            // chain, started from that currency's opening row.
            if(this.par.Cid == -1 && this.par.BookFormats == BookFormat.Multi_currency)
            {
                // Distinct currency ids in first-seen order. The voucher query sorts by b.Cid
                // first, so each currency's lines are contiguous.
                int[] currencyDataCids = currentData.GroupBy(s => s.Cid).Select(s => s.Key).ToArray();

                //移除掉币别初始值为0的且当期没有凭证的
                for (int i = 0; i < initData.Count; i++)
                {
                    // Keeps only currencies that have a nonzero opening balance or some activity
                    // in the period. The i-- revisits the index that RemoveAt shifted down.
                    if (initData[i].Total == 0 && !currencyDataCids.Contains(initData[i].Cid))
                    {
                        initData.RemoveAt(i);
                        i--;
                    }
                }

                foreach (int cid in currencyDataCids)
                {

                    var data = currentData.Where(s => s.Cid == cid).ToList();
                    for (int i = 0; i < data.Count; i++)
                    {
                        SubsidiaryLedgerListDto previous;
                        var current = data[i];
                        if (i == 0)
                        {

                            // First throws when a currency found in the vouchers has no opening
                            // row, that is, when it is missing from currencyList.
                            previous = initData.First(s => s.Cid == cid);

                        }
                        else
                        {
                            previous = data[i - 1];
                        }
                        // SortId restarts at 1 for each currency. The opening row uses -1, month
                        // totals 10000000 and year totals 10000000 plus 10, so sorting puts the
                        // opening row first and the totals after a month's lines.
                        current.SortId = i + 1;
                        LineProcessing(previous, current, cid);
                    }
                }

                

                SumProcessing(currentData, initData);
                return;

            }
            // Cid -1 becomes 0 when lines are stamped, which matches MergeInit clamping a negative
            // cid to 0 on the opening row.
            int cidval = this.par.Cid == -1 ? 0 : this.par.Cid;


            for (int i = 0; i < currentData.Count; i++)
            {
                SubsidiaryLedgerListDto previous;
                var current = currentData[i];
                if (i == 0)
                {
                    // initData always has exactly one element on this path, because GetInitData's
                    // single-row branch always adds one row.
                    previous = initData[0];
                }
                else
                {
                    previous = currentData[i - 1];
                }
                current.SortId = i + 1;
                LineProcessing(previous, current, cidval);
            }

            SumProcessing(currentData, initData);

        }
        /// <param name="previous">当前行前一行数据，为当前行计算得余额</param>
        /// <param name="current">当前行数据</param>
        private void LineProcessing(SubsidiaryLedgerListDto previous, SubsidiaryLedgerListDto current, int cid)
        {
            // For example, Type 2 with VoucherNo 15 gives "收_15".
            current.VoucherNoStr = $"{VoucherType[(int)current.Type]}_{current.VoucherNo}";
            // Replaces the queried Cid with the group's cid, so a report over all currencies that
            // is not multi-currency shows 0 on every line.
            current.Cid = cid;

            // The voucher item's Total column is copied into the Y amount of whichever side is
            // nonzero. This must happen before the lines below reuse Total as the running balance,
            // or the copied value would be the balance.
            current.LoanTotalY = current.LoanTotal != 0 ? current.Total : 0;
            current.BorrowTotalY = current.BorrowTotal != 0 ? current.Total : 0;


            // Direction true means loan amounts raise the balance. Quantity is signed by which
            // side is nonzero, so a line with both sides zero counts as a decrease.
            if (Atype.Direction)
            {
                current.Total = previous.Total + current.LoanTotal - current.BorrowTotal;
                current.TotalY = previous.TotalY + current.LoanTotalY - current.BorrowTotalY;
                current.BalanceQty = previous.BalanceQty + (current.LoanTotal != 0 ? current.Qty : -current.Qty);
            }
            else
            {
                current.Total = previous.Total + current.BorrowTotal - current.LoanTotal;
                current.TotalY = previous.TotalY + current.BorrowTotalY - current.LoanTotalY;
                current.BalanceQty = previous.BalanceQty + (current.BorrowTotal != 0 ? current.Qty : -current.Qty);
            }

            current.BorrowQty = current.BorrowTotal != 0 ? current.Qty : 0;
            current.LoanQty = current.LoanTotal != 0 ? current.Qty : 0;
            // Unit price is the balance divided by the balance quantity, with a guard for zero
            // quantity; for example Total 1200 and BalanceQty 40 give 30.
            current.Price = current.BalanceQty != 0 ? current.Total / current.BalanceQty : 0;

        }

        /// <summary>
        /// Adds a month-total row for each currency and month and a year-to-date row after each
        /// month. Month rows get their balance only inside the loop, copied from the matching year
        /// row.
        /// </summary>
        private void SumProcessing(List<SubsidiaryLedgerListDto> currentData, List<SubsidiaryLedgerListDto> initData)
        {
            // Groups come out in first-appearance order; because currentData is sorted by currency
            // and then date, months run ascending within each currency.
            List<SubsidiaryLedgerListDto> YMonthSumResults = currentData.GroupBy(x => new { x.Cid, x.FYear, x.FMonth })
                .Select(s => new SubsidiaryLedgerListDto
                {
                    DetailsComment = "本月合计",
                    SortId = 10000000,
                    Cid = s.Key.Cid,
                    FYear = s.Key.FYear,
                    FMonth = s.Key.FMonth,
                    BorrowTotal = s.Sum(p => p.BorrowTotal),
                    BorrowTotalY = s.Sum(p => p.BorrowTotalY),
                    LoanTotal = s.Sum(p => p.LoanTotal),
                    LoanTotalY = s.Sum(p => p.LoanTotalY),
                    BorrowQty = s.Sum(p => p.BorrowQty),
                    LoanQty = s.Sum(p => p.LoanQty)
                }).ToList();

            List<SubsidiaryLedgerListDto> YearSumResults = new List<SubsidiaryLedgerListDto>();

            SubsidiaryLedgerListDto result = null;

            SubsidiaryLedgerListDto previous = null;

            // Holds the year of the last processed month so the loop can detect a year change; it
            // starts at the earliest year.
            int startYear = YMonthSumResults.Count > 0 ? YMonthSumResults.Min(s => s.FYear) : 0;
            foreach (var item in YMonthSumResults)
            {
                // Month totals of the same currency and year up to and including this month,
                // giving year-to-date sums.
                var yearCollection =
                    YMonthSumResults.Where(s => s.Cid == item.Cid && s.FYear == item.FYear && s.FMonth <= item.FMonth);

                // On the first month or a new currency the balance restarts from that currency's
                // opening row. On a year change it continues from the last year-to-date row, whose
                // Total is the prior year's closing balance. Within a year previous is unchanged,
                // so the balance is the starting point plus year-to-date movement. Example with
                // Direction false, opening 100: January borrow 30 gives 130; February loan 10
                // gives 100 + (30 - 10) = 120.
                if(result == null || result.Cid != item.Cid)
                {
                    // First throws if the currency has no opening row.
                    previous = initData.First(s => s.Cid == item.Cid);
                }
                else if (startYear != item.FYear)
                {
                    result = YearSumResults[YearSumResults.Count - 1];
                    previous = result;
                }

                startYear = item.FYear;

                result = new SubsidiaryLedgerListDto
                {
                    DetailsComment = "本年累计",
                    SortId = 10000010,
                    Cid = item.Cid,
                    FYear = item.FYear,
                    FMonth = item.FMonth,
                    BorrowTotal = yearCollection.Sum(s => s.BorrowTotal),
                    BorrowTotalY = yearCollection.Sum(s => s.BorrowTotalY),
                    LoanTotal = yearCollection.Sum(s => s.LoanTotal),
                    LoanTotalY = yearCollection.Sum(s => s.LoanTotalY),
                    BorrowQty = yearCollection.Sum(s => s.BorrowQty),
                    LoanQty = yearCollection.Sum(s => s.LoanQty)
                };

                // The balance sign follows the account direction, in the same way LineProcessing
                // computes line balances.
                result.Total = previous.Total + (Atype.Direction ? result.LoanTotal - result.BorrowTotal : result.BorrowTotal - result.LoanTotal);
                result.TotalY = previous.TotalY + (Atype.Direction ? result.LoanTotalY - result.BorrowTotalY : result.BorrowTotalY - result.LoanTotalY);
                result.BalanceQty = previous.BalanceQty + (Atype.Direction ? result.LoanQty - result.BorrowQty : result.BorrowQty - result.LoanQty);
                result.Price = result.BalanceQty != 0 ? result.Total / result.BalanceQty : 0;

                // The month-total row shows the same closing balance as the year-to-date row for
                // that month.
                item.Total = result.Total;
                item.TotalY = result.TotalY;
                item.BalanceQty = result.BalanceQty;
                item.Price = result.Price;

                // In the opening year, the year-to-date sums also include the previous row's
                // borrow, loan and quantity amounts. These are added after the balance is
                // computed, so the balance does not count them twice.
                result.BorrowTotal +=  item.FYear == this.openYear ?  previous.BorrowTotal : 0;
                result.BorrowTotalY +=  item.FYear == this.openYear ? previous.BorrowTotalY : 0;
                result.LoanTotal +=  item.FYear == this.openYear ?  previous.LoanTotal:0;
                result.LoanTotalY +=  item.FYear == this.openYear ? previous.LoanTotalY : 0;
                result.BorrowQty +=  item.FYear == this.openYear ?  previous.BorrowQty :0;
                result.LoanQty +=  item.FYear == this.openYear ? previous.LoanQty : 0;
                YearSumResults.Add(result);
            }



            // Merges the voucher lines, opening rows, month totals and year totals into one
            // sequence for sorting.
            IEnumerable<SubsidiaryLedgerListDto> resultNew =
                currentData.Union(initData).Union(YMonthSumResults).Union(YearSumResults);

            // The opening row leaves FYear and FMonth unset and has SortId -1, so within its
            // currency it sorts before every period row.
            this.result = resultNew.OrderBy(s => s.Cid).ThenBy(s => s.FYear).ThenBy(s => s.FMonth).ThenBy(s => s.SortId).ToList();

            // 补充数据
            if (par.DisplaySupplementary)
            {
                // Only when supplementary display is on. The voucher query selects Bid, Did, Eid
                // and Pid only in that case, and their names are filled in here.
                this.result.SetFullName(s => s.Eid, s => s.efullname, BasType.Etype);
                this.result.SetFullName(s => s.Bid, s => s.bfullname, BasType.Btype);
                this.result.SetFullName(s => s.Did, s => s.dfullname, BasType.Dtype);
                this.result.SetFullName(s => s.Pid, s => s.pfullname, BasType.Ptype);
            }
            // Read once before the loop; when set, every balance keeps the account's own direction
            // even when negative.
            bool isSelect = CacheFinancialParameterSetting.Data.SameDirection;
            this.result.Fill(x =>
            {
                // The opening row shows only a balance on screen. Its amounts were already folded
                // into the year-to-date rows above, so this zeroing must stay after that step.
                if(x.SortId == -1)
                {
                    x.BorrowTotal = 0;
                    x.BorrowTotalY = 0;
                    x.LoanTotal = 0;
                    x.LoanTotalY = 0;
                    x.BorrowQty = 0;
                    x.LoanQty = 0;
                }
                // 1 marks the account's normal side and -1 the opposite side.
                x.Direction = Atype.Direction ? 1 : -1;

                if (isSelect)
                {
                    x.Direction = Atype.Direction ? 1 : -1;
                }
                else
                {
                    // A negative balance is shown as a positive Total on the opposite side. For
                    // example, with Direction false and Total -50 the row gets Direction 1 and
                    // Total 50, and TotalY and BalanceQty are negated.
                    if (x.Total < 0)
                    {
                        x.Direction = Atype.Direction ? -1 : 1;
                        x.Total = Math.Abs(x.Total);
                        x.TotalY = -1 * x.TotalY;
                        x.BalanceQty = -1 * x.BalanceQty;
                    }
                }

                // A zero balance gets direction 0 whatever the account side.
                x.Direction = x.Total == 0 ? 0 : x.Direction;

                // Every row is stamped with the account id so Print can link rows to their
                // account.
                x.Aid = this.par.Aid;
            });
        }


        /// <summary>
        /// Opening balances for a parent account when no auxiliary filter is set. Init rows of all
        /// leaf accounts under the TypeId prefix are summed, and a child's amount is negated when
        /// its Direction differs from the parent's. For example, a parent with direction 0 and a
        /// child with direction 1 and IniTotal 50 contribute -50. Only the init columns are read,
        /// aliased as YearTotal and YearTotalY, so YearBorrow and YearLoan keep their defaults in
        /// MergeInit.
        /// </summary>
        private  List<FinanceInitDto> GetFinanceInitParent()
        {
            string selectColumn = string.Empty;
            string whereColumn = string.Empty;
            string groupBySegment = string.Empty;
            // A specific currency restricts the rows; -1 means every currency.
            if (this.par.Cid != -1)
            {
                whereColumn += $" AND a.Cid = {this.par.Cid} ";
            }
            // Only multi-currency over all currencies returns one row per currency; otherwise a
            // single total row comes back.
            if (this.par.BookFormats == BookFormat.Multi_currency && this.par.Cid == -1)
            {
                selectColumn += " a.Cid, ";
                groupBySegment += " GROUP BY a.Cid";
            }

            var sql = $@"
            select {selectColumn}
				SUM( case when @direction = b.Direction then IniTotal else -IniTotal end) YearTotal , 
				SUM( case when @direction = b.Direction then IniTotalY else -IniTotalY end) YearTotalY ,
				SUM( case when @direction = b.Direction then IniQty else -IniQty end) IniQty  
            from Ac_Bas_Finance_Init a
            join  (
				select id,Direction from Ac_Bas_Account where sid = @sid and  left( TypeId, LEN(@parentTypeId)) = @parentTypeId AND SonNum = 0
            ) b on a.sid = @sid AND a.Aid = b.Id {whereColumn}
		    {groupBySegment}  ";


            // direction is sent as 1 or 0 to match the stored b.Direction values compared in the
            // CASE expressions.
            return DbManger.Ado.SqlQuery<FinanceInitDto>(sql,
                    new
                    {
                        direction = (this.Atype.Direction ? 1 : 0),
                        sid = this.par.Sid,
                        parentTypeId = this.Atype.TypeId
                    }).ToList();
        }
        /// <summary>
        /// Same sign-adjusted sums as GetFinanceInitParent, but read from the init item rows (alias
        /// c) so the auxiliary filters can apply to them.
        /// </summary>
        private List<FinanceInitDto> GetFinanceInitAuxiliaryParent()
        {
            string selectColumn = string.Empty;
            string whereColumn = string.Empty;
            string groupBySegment = string.Empty;
            if (this.par.Cid != -1)
            {
                whereColumn += $" AND a.Cid = {this.par.Cid} ";
            }
            if (this.par.BookFormats == BookFormat.Multi_currency && this.par.Cid == -1)
            {
                selectColumn += " a.Cid, ";
                groupBySegment += " GROUP BY a.Cid";
            }


            // Each non-empty filter appends the predicate returned by PermissionFiltering for that
            // column, joined with AND.
            if (!this.par.IdBtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"   AND {this.par.IdBtype.PermissionFiltering("c.Bid", BaseInfoType.供应商客户, true)}";
            }
            if (!this.par.IdPtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"   AND {this.par.IdPtype.PermissionFiltering("c.Pid", BaseInfoType.项目, true)}";
            }
            if (!this.par.IdDepartment.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"   AND {this.par.IdDepartment.PermissionFiltering("c.Did", BaseInfoType.部门, true)}";
            }
            if (!this.par.IdEmployee.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"   AND {this.par.IdEmployee.PermissionFiltering("c.Eid", BaseInfoType.员工, true)}";
            }

            var sql = $@"
            SELECT {selectColumn}
				SUM( case when @direction = b.Direction then c.IniTotal else -c.IniTotal end) YearTotal, 
				SUM( case when @direction = b.Direction then c.IniTotalY else -c.IniTotalY end) YearTotalY ,
				SUM( case when @direction = b.Direction then c.IniQty else -c.IniQty end) IniQty  
            FROM Ac_Bas_Finance_Init a
            JOIN  (
				select id,Direction from Ac_Bas_Account where sid = @sid and  left( TypeId, LEN(@parentTypeId)) = @parentTypeId AND SonNum = 0
            ) b on a.Aid = b.Id 
			JOIN Ac_Bas_Finance_Init_Item c ON a.Id = c.Mid {whereColumn}
		    {groupBySegment}  ";

            return DbManger.Ado.SqlQuery<FinanceInitDto>(sql,
                    new
                    {
                        direction = (this.Atype.Direction ? 1 : 0),
                        sid = this.par.Sid,
                        parentTypeId = this.Atype.TypeId
                    }).ToList();
        }



        /// <summary>
        /// Opening balances for a leaf account with no auxiliary filter. YearTotal, YearBorrow and
        /// YearLoan are summed from the init header rows; Y columns are added only in
        /// multi-currency format, and quantity only in the quantity format.
        /// </summary>
        private List<FinanceInitDto> GetFinanceInit()
        {
            string selectColumn = string.Empty;
            string orderBySegment = string.Empty;
            string whereColumn = string.Empty;
            string groupBySegment = string.Empty;
            // whereColumn is complete before the quantity subquery below copies it, so that
            // subquery gets the same account and currency filter.
            whereColumn = $"a.Sid = {this.par.Sid} AND a.Aid = {this.Atype.Id} ";
            if (this.par.Cid != -1)
            {
                whereColumn += $" AND a.Cid = {this.par.Cid} ";
            }
            // In other formats the Y columns are not selected and stay at their defaults when
            // MergeInit adds them.
            if (this.par.BookFormats == BookFormat.Multi_currency)
            {
                selectColumn += @" 
                    , SUM( a.YearTotalY)YearTotalY, SUM(a.YearBorrowY )YearBorrowY, SUM(a.YearLoanY )YearLoanY";
                if (this.par.Cid == -1)
                {
                    selectColumn += " ,a.Cid ";
                    groupBySegment += " GROUP BY a.Cid";

                }

            }
            else if (this.par.BookFormats == BookFormat.Foreign_currency_amount_and_quantity)
            {
                // Quantity lives on the init item rows, so it is summed in a subquery joined back
                // to the header rows under the same filter.
                selectColumn +=
                    $@"  ,
	                    IniQty = (
		                    SELECT  SUM(b.IniQty)
		                    FROM dbo.Ac_Bas_Finance_Init a 
		                    LEFT JOIN dbo.Ac_Bas_Finance_Init_Item b ON a.Id = b.Mid
		                    WHERE     {whereColumn}  )";
            }
            var sql = $@"
            SELECT  
	            SUM( a.YearTotal)YearTotal, SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan {selectColumn}
            FROM dbo.Ac_Bas_Finance_Init a 
            WHERE {whereColumn}
            {groupBySegment}   ";
            return DbManger.SqlQueryable<FinanceInitDto>(sql).ToList();

        }

        /// <summary>
        /// Leaf-account opening balances with auxiliary filters. Every amount is summed from the
        /// init item rows joined to their header, so the filters on b.Bid, b.Pid, b.Did and b.Eid
        /// narrow the totals.
        /// </summary>
        private List<FinanceInitDto> GetFinanceInitAuxiliary()
        {
            string selectColumn = string.Empty;
            string orderBySegment = string.Empty;
            string whereColumn = string.Empty;
            string groupBySegment = string.Empty;
            whereColumn = $"a.Sid = {this.par.Sid} AND a.Aid = {this.Atype.Id} ";
            if (this.par.Cid != -1)
            {
                whereColumn += $" AND a.Cid = {this.par.Cid} ";
            }

            if (!this.par.IdBtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdBtype.PermissionFiltering("b.Bid", BaseInfoType.供应商客户, true)}";
            }
            if (!this.par.IdPtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdPtype.PermissionFiltering("b.Pid", BaseInfoType.项目, true)}";
            }
            if (!this.par.IdDepartment.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdDepartment.PermissionFiltering("b.Did", BaseInfoType.部门, true)}";
            }
            if (!this.par.IdEmployee.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdEmployee.PermissionFiltering("b.Eid", BaseInfoType.员工, true)}";
            }


            if (this.par.BookFormats == BookFormat.Multi_currency)
            {
                selectColumn += @" 
                    , SUM( b.YearTotalY)YearTotalY, SUM(b.YearBorrowY )YearBorrowY, SUM(b.YearLoanY )YearLoanY";
                if (this.par.Cid == -1)
                {
                    selectColumn += " ,a.Cid ";
                    groupBySegment += " GROUP BY a.Cid";
                }

            }
            else if (this.par.BookFormats == BookFormat.Foreign_currency_amount_and_quantity)
            {
                selectColumn += " , SUM( b.IniQty)IniQty ";
            }
            var sql = $@"
            SELECT  
	            SUM( b.YearTotal)YearTotal  , SUM(b.YearBorrow )YearBorrow,   SUM(b.YearLoan )YearLoan  {selectColumn}
            FROM dbo.Ac_Bas_Finance_Init a 
            JOIN Ac_Bas_Finance_Init_Item b ON a.Id = b.Mid 
            WHERE {whereColumn}
            {groupBySegment}   ";
            return DbManger.SqlQueryable<FinanceInitDto>(sql).ToList();

        }

        /// <summary>
        /// Sums voucher lines dated before BillDateStart into one adjustment, or one per currency,
        /// that MergeInit adds to the init balance. Total is the signed net for the account
        /// direction. TotalY signs each line's Total by which side is nonzero, and quantity is
        /// returned only in the quantity format.
        /// </summary>
        private List<BillInitDto> GetBillInit()
        {
            string selectColumn = string.Empty;
            string orderBySegment = string.Empty;
            string whereColumn = string.Empty;

            string groupBySegment = string.Empty;

            if (this.par.Cid == -1 && this.par.BookFormats == BookFormat.Multi_currency)
            {
                // Currency 0 is grouped as 1, the same mapping the current-period query applies to
                // each line.
                selectColumn += ", CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END AS Cid ";
                groupBySegment += " GROUP BY CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END ";
            }


            // Only bookkept vouchers (state 3), or states 0 and 3 when unbookkept ones are
            // included, with RedState 0. The clause ends at b.Aid so that the account condition
            // below completes it.
            whereColumn = $" a.Sid = {this.par.Sid} AND a.BillDate < '{this.par.BillDateStart:yyyy-MM-dd}' AND {(this.par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid  ";

            // A parent account matches every leaf under its TypeId prefix; @parentTypeId is bound
            // when the query runs.
            if (Atype.SonNum > 0)
            {
                whereColumn += $" IN (  select id from Ac_Bas_Account where sid = {this.par.Sid} and  left( TypeId, LEN(@parentTypeId)) = @parentTypeId AND SonNum = 0) ";
            }
            else
            {
                whereColumn += $" = {Atype.Id} ";
            }

            if (this.par.Cid != -1)
            {
                // Cid above 1 matches exactly; Cid 0 or 1 matches stored currency 0 as well as 1.
                whereColumn += this.par.Cid > 1 ? $" AND b.Cid = {this.par.Cid}" : " AND b.Cid In (0,1) ";
            }

            if (!this.par.IdBtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdBtype.PermissionFiltering("b.Bid", BaseInfoType.供应商客户, true)}";
            }
            if (!this.par.IdPtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdPtype.PermissionFiltering("b.Pid", BaseInfoType.项目, true)}";
            }
            if (!this.par.IdDepartment.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdDepartment.PermissionFiltering("b.Did", BaseInfoType.部门, true)}";
            }
            if (!this.par.IdEmployee.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdEmployee.PermissionFiltering("b.Eid", BaseInfoType.员工, true)}";
            }

            if (this.par.BookFormats == BookFormat.Foreign_currency_amount_and_quantity)
            {
                // Net quantity signed the same way as the amounts: borrow-side quantity is
                // positive for direction 0 and loan-side quantity for direction 1.
                selectColumn +=
                    $@", CASE WHEN  {Convert.ToInt32(this.Atype.Direction)} = 0 THEN SUM(CASE WHEN b.BorrowTotal != 0 THEN b.Qty ELSE - b.Qty END   )
                        ELSE SUM(CASE WHEN b.LoanTotal != 0 THEN b.Qty ELSE - b.Qty END   ) END AS  Qty ";
            }

            var sql =
                $@"SELECT 
                    CASE WHEN {Convert.ToInt32(this.Atype.Direction)} = 0 THEN SUM( b.BorrowTotal - b.LoanTotal) ELSE  SUM( b.LoanTotal - b.BorrowTotal) END AS  Total,
                    CASE WHEN {Convert.ToInt32(this.Atype.Direction)} = 0 THEN SUM(CASE WHEN b.BorrowTotal != 0 THEN b.Total ELSE - b.Total END   )
	                    ELSE  SUM(CASE WHEN b.LoanTotal != 0 THEN b.Total ELSE - b.Total END   ) END AS  TotalY,
	                SUM(CASE WHEN BorrowTotal != 0 THEN Qty ELSE 0 END ) AS BorrowQty ,
	                SUM(BorrowTotal) AS BorrowTotal ,
	                SUM(CASE WHEN BorrowTotal != 0 THEN Total ELSE 0 END ) AS BorrowTotalY ,
	                SUM(CASE WHEN LoanTotal != 0 THEN Qty ELSE 0 END ) AS LoanQty ,
	                SUM(LoanTotal) AS LoanTotal ,
	                SUM(CASE WHEN LoanTotal != 0 THEN Total ELSE 0 END ) AS LoanTotalY 
                    {selectColumn}
                    FROM dbo.Ac_Bill_Voucher_Index a 
                    JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                    WHERE {whereColumn}
                    {groupBySegment} ";


            return DbManger.SqlQueryable<BillInitDto>(sql).AddParameters(new { parentTypeId = Atype.TypeId }).ToList();

        }

        /// <summary>
        /// Picks the init source: item rows when any auxiliary filter is set, parent sums when the
        /// account has children. It then merges the init figures with the pre-period voucher sums
        /// into opening rows.
        /// </summary>
        private List<SubsidiaryLedgerListDto> GetInitData()
        {
            List<FinanceInitDto> financeInitResults = new List<FinanceInitDto>();
            if (!this.par.IdBtype.IsNullOrEmpty() || !this.par.IdPtype.IsNullOrEmpty()
                                                  || !this.par.IdEmployee.IsNullOrEmpty()
                                                  || !this.par.IdDepartment.IsNullOrEmpty())
            {
                financeInitResults = Atype.SonNum == 0 ? GetFinanceInitAuxiliary() : GetFinanceInitAuxiliaryParent();
            }
            else
            {
                financeInitResults = Atype.SonNum == 0 ? GetFinanceInit() : GetFinanceInitParent();
            }

            List<BillInitDto> billInitResults = GetBillInit();
            List<SubsidiaryLedgerListDto> list = new List<SubsidiaryLedgerListDto>();
            // One opening row for every cached currency; a currency missing from either result set
            // is merged from an empty DTO, so its values are defaults.
            if (this.par.BookFormats == BookFormat.Multi_currency && this.par.Cid == -1)
            {
                foreach (var currency in currencyList)
                {
                    FinanceInitDto financeInit =
                        financeInitResults.FirstOrDefault(s => s.Cid == currency.cid) ?? new FinanceInitDto();
                    BillInitDto billInit =
                        billInitResults.FirstOrDefault(s => s.Cid == currency.cid) ?? new BillInitDto();
                    SubsidiaryLedgerListDto dto = this.MergeInit(financeInit, billInit, currency.cid);
                    list.Add(dto);
                }
                return list;
            }
            else
            {
                // The single-currency path always returns exactly one row, which DataProcessing
                // reads as initData[0].
                FinanceInitDto financeInit = financeInitResults.Count > 0 ? financeInitResults[0] : new FinanceInitDto();
                BillInitDto billInit = billInitResults.Count > 0 ? billInitResults[0] : new BillInitDto();
                SubsidiaryLedgerListDto dto = this.MergeInit(financeInit, billInit, this.par.Cid);

                list.Add(dto);
                return list;
            }


        }



        /// <summary>
        /// Opening balance = init YearTotal + the year's net movement from the init table + the
        /// pre-period voucher net. For example, with Direction false, YearTotal 1000, YearBorrow
        /// 200, YearLoan 50 and bill Total 30, the result is 1000 + 150 + 30 = 1180.
        /// </summary>
        private SubsidiaryLedgerListDto MergeInit(FinanceInitDto finance, BillInitDto bill, int cid = 0)
        {

            SubsidiaryLedgerListDto result = new SubsidiaryLedgerListDto();
            // The all-currency marker -1 becomes 0, so the opening row matches the lines that
            // DataProcessing stamps with 0.
            result.Cid = cid < 0 ? 0 : cid;
            result.DetailsComment = "期初";
            result.Total = finance.YearTotal + (Atype.Direction ? finance.YearLoan - finance.YearBorrow : finance.YearBorrow- finance.YearLoan);
            result.TotalY = finance.YearTotalY + (Atype.Direction ? finance.YearLoanY - finance.YearBorrowY : finance.YearBorrowY - finance.YearLoanY);
            result.Total = result.Total + bill.Total;
            result.TotalY = result.TotalY + bill.TotalY;
            result.BalanceQty = finance.IniQty + bill.Qty;
            result.Price = result.BalanceQty != 0 ? result.Total / result.BalanceQty : 0;

            result.BorrowTotal = finance.YearBorrow + bill.BorrowTotal;
            result.BorrowTotalY = finance.YearBorrowY + bill.BorrowTotalY;
            result.LoanTotal = finance.YearLoan + bill.LoanTotal;
            result.LoanTotalY = finance.YearLoanY + bill.LoanTotalY;
            // Initial quantity is booked on the account's normal side, so year-to-date quantities
            // in the opening year include it.
            result.BorrowQty = (Atype.Direction ? 0 : finance.IniQty) + bill.BorrowQty;
            result.LoanQty = (Atype.Direction ? finance.IniQty : 0) + bill.LoanQty;
            // SortId -1 both sorts this row first and marks it for the amount zeroing in
            // SumProcessing.
            result.SortId = -1;
            return result;
        }

        /// <summary>
        /// Reads the period's voucher lines and attaches each one's fiscal year and month by
        /// matching the bill date against the Ac_Bas_Period date ranges of the same Sid.
        /// </summary>
        private List<SubsidiaryLedgerListDto> GetBillCurrentData()
        {
            string selectColumn = string.Empty;
            string orderBySegment = string.Empty;
            string whereColumn = string.Empty;
            string groupBySegment = string.Empty;
            if (par.DisplaySupplementary)
            {
                selectColumn += " ,b.Bid,b.Did,b.Eid,b.Pid";
            }
            if (par.DisplayOppositeAccount)
            {
                // For each line, lists the other lines of the same voucher on the opposite side as
                // distinct "code:name" pairs joined by commas; STUFF removes the leading comma. A
                // borrow line lists lines with zero borrow, and a loan line lists lines with zero
                // loan.
                selectColumn +=
                                    $@",(
		            SELECT STUFF ((SELECT 
			            DISTINCT ',' + v2.UserCode + ':' + v2.FullName
		            FROM Ac_Bill_Voucher_Item v1 
		            JOIN dbo.Ac_Bas_Account v2 ON v1.Aid = v2.Id
		            WHERE mid =  b.Mid AND ( CASE when b.BorrowTotal = 0 THEN v1.LoanTotal ELSE v1.BorrowTotal END ) = 0 
		            FOR XML PATH('')), 1, 1, '')
	            ) AS OtherAccountStr ";
            }

            // BETWEEN includes both the start and end dates, and the same bill-state and RedState
            // rules as GetBillInit apply.
            whereColumn +=
                                $@" a.Sid = {par.Sid} AND a.BillDate BETWEEN '{par.BillDateStart:yyyy-MM-dd}'AND  '{par.BillDateEnd:yyyy-MM-dd}' AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid ";

            if (Atype.SonNum > 0)
            {
                whereColumn +=
                                    $@" IN ( select id from Ac_Bas_Account where sid = {par.Sid} and  left( TypeId, LEN(@parentTypeId)) = @parentTypeId AND SonNum = 0) ";
            }
            else
            {
                whereColumn += $" = {Atype.Id} ";
            }
            // Sorting by currency first keeps each currency's lines contiguous for the
            // per-currency chaining in DataProcessing.
            if (this.par.Cid == -1 && this.par.BookFormats == BookFormat.Multi_currency)
            {
                orderBySegment += " b.Cid ASC , ";
            }
            if (this.par.Cid != -1)
            {
                whereColumn += this.par.Cid > 1 ? $" AND b.Cid = {this.par.Cid}" : " AND b.Cid In (0,1) ";
            }

            if (!this.par.IdBtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdBtype.PermissionFiltering("b.Bid", BaseInfoType.供应商客户, true)}";
            }
            if (!this.par.IdPtype.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdPtype.PermissionFiltering("b.Pid", BaseInfoType.项目, true)}";
            }
            if (!this.par.IdDepartment.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdDepartment.PermissionFiltering("b.Did", BaseInfoType.部门, true)}";
            }
            if (!this.par.IdEmployee.IsNullOrEmpty())
            {
                whereColumn += Environment.NewLine + $"                AND {this.par.IdEmployee.PermissionFiltering("b.Eid", BaseInfoType.员工, true)}";
            }

            // Currency 0 is reported as 1 and rate 0 as 1. Lines are ordered by date and then
            // voucher number, which is the order the running balance follows.
            var sql =
                $@"
                        SELECT 
	                        c.FYear,c.FMonth,
	                        a.Id AS VoucherId, CONVERT(VARCHAR(10),a.BillDate,120) BillDate ,a.VoucherNo,a.[Type] ,
	                        CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END AS Cid ,CASE b.Rate WHEN 0 THEN 1 ELSE b.Rate END AS Rate, b.Comment as DetailsComment, b.Total, b.BorrowTotal,b.LoanTotal,b.Qty 
                            {selectColumn}
                        FROM dbo.Ac_Bill_Voucher_Index a 
                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                        JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
                        WHERE {whereColumn}
                        ORDER BY {orderBySegment} a.BillDate ASC , a.VoucherNo ASC ";
            List<SubsidiaryLedgerListDto> res = DbManger.SqlQueryable<SubsidiaryLedgerListDto>(sql).AddParameters(new { parentTypeId = Atype.TypeId }).ToList();
            return res;
        }


        /// <summary>
        /// Account list for selection within the logged-in user's Sid, leaving out stopped accounts
        /// and those whose ParId equals the literal shown, optionally bounded by a user-code range.
        /// </summary>
        public List<Ac_Bas_Account_Dto> GetAccountList(SubsidiaryLedgerListQueryParams par)
        {
            string extSql = string.Empty;

            if (!par.UserCodeEnd.IsNullOrEmpty())
            {
                // When both bounds are given, the end code is passed through EndAddOne and
                // compared with a strict less-than; when only the end is given, the comparison is
                // less-than-or-equal. Either way par.UserCodeEnd is changed on the caller's
                // object.
                if (par.UserCodeStart.IsNullOrEmpty().Equals(par.UserCodeEnd.IsNullOrEmpty()))
                {
                    par.UserCodeEnd = par.UserCodeEnd.EndAddOne();
                    extSql = " UserCode <@userCodeEnd";
                }
                else
                {
                    extSql = " UserCode <=@userCodeEnd ";
                }
            }

            List<Ac_Bas_Account_Dto> result = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => p.Sid == LoginUserInfo.Sid)
                .Where(p => p.IsStop == false && p.ParId != "00000")
                .WhereIF(!par.UserCodeStart.IsNullOrEmpty(), " UserCode >=@userCodeStart ", new { userCodeStart = par.UserCodeStart })
                .WhereIF(!par.UserCodeEnd.IsNullOrEmpty(), extSql, new { userCodeEnd = par.UserCodeEnd })
                .OrderBy(p => p.UserCode)
                .Select(p => new Ac_Bas_Account_Dto()
                {
                    Id = p.Id,
                    FullName = p.FullName,
                    UserCode = p.UserCode
                })
                .ToList().MappingList<Ac_Bas_Account_Dto>();
            // The display name becomes the code, a space and the account name.
            result.ForEach(p => p.FullName = p.UserCode + " " + p.FullName);
            return result;

        }

        /// <summary>
        /// Runs GetPageList for each account in turn, reusing par with Aid reassigned each time, so
        /// par.Aid ends as the last account's id.
        /// </summary>
        public PrintResultDto Print(SubsidiaryLedgerListQueryParams par, Ac.Model.BaseInfo.BasInfo[] atypeArray)
        {
            List<SubsidiaryLedgerAtypeDto> atypeDtos = new List<SubsidiaryLedgerAtypeDto>();
            List<SubsidiaryLedgerListDto> subsidiaryLedgerListDtos = new List<SubsidiaryLedgerListDto>();
            foreach (var atype in atypeArray)
            {
                par.Aid = (int)atype.Id;
                var result = GetPageList(par);
                // An account is kept when it has any period rows, or when its lone opening row has
                // a nonzero Total or TotalY.
                if (result.Count > 1 || (result.Count == 1 && (result[0].Total != 0 || result[0].TotalY != 0)))
                {
                    atypeDtos.Add(new SubsidiaryLedgerAtypeDto() { Id = atype.Id.ToString(), FullName = atype.FullName });
                    // Appends at the end, so the rows keep the order of the accounts.
                    subsidiaryLedgerListDtos.InsertRange(subsidiaryLedgerListDtos.Count, result);
                }
            }

            if (par.BookFormats == BookFormat.Multi_currency)
            {
                // Currency names are resolved only for the multi-currency format, where rows span
                // several currencies.
                subsidiaryLedgerListDtos.SetFullName(p => p.Cid, p => p.Cidfullname, BasType.Currency);
            }
            // Accounts and rows are linked through account Id and the Aid stamped on each row in
            // SumProcessing.
            return PrintTools.CreateObject(atypeDtos, subsidiaryLedgerListDtos, p => p.Id, p => p.Aid, "明细分类账");
        }
    }
}
