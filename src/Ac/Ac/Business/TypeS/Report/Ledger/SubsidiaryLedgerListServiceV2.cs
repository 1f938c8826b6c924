/*
 * Builds a subsidiary ledger for one account: an opening-balance row, one row per voucher line in
 * a date range with a running balance, and per-month and year-to-date summary rows; it also builds
 * account pick lists and batch print data. GetPageList stores the query and the account in
 * instance fields. DataProcessing then pulls opening figures through GetInitData, which merges
 * opening-setup sums with vouchers dated before the range, and in-range voucher lines through
 * GetBillCurrentData. It chains the balances with LineProcessing and adds the totals in
 * SumProcessing. For a parent account every query widens to all leaf accounts whose TypeId starts
 * with the parent's TypeId, and Bid, Did, Eid and Pid filters are appended to each SQL condition.
 * Print calls GetPageList once per selected entry, reusing the same instance fields in sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Business.TypeS.Extension;
using Ac.Core.Cache;
using Ac.IBusiness.Report.Ledger;
using Ac.Model;
using Ac.Model.Enum.Report;
using Ac.Model.Print.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.Init;
using Ac.Model.S3.Enum;
using Ac.Model.System.Print;
using Flee.PublicTypes;
using Models;
using SqlSugar;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// Keeps per-query state in fields. par and Atype are read by every private query builder, and
    /// currencyList is filled from CacheCurrency once per instance. openYear feeds the opening-year
    /// adjustment in SumProcessing, and result is rebuilt on each GetPageList call. VoucherType is
    /// indexed by a voucher line's Type, with slot 0 empty, to form VoucherNoStr.
    /// </summary>
    public class SubsidiaryLedgerListServiceV2 : ISubsidiaryLedgerListServiceV2
    {
        #region 参数

        /// <summary>
        /// 查询参数
        /// </summary>
        SubsidiaryLedgerListQueryParams par;
        /// <summary>
        /// 返回值
        /// </summary>
        List<SubsidiaryLedgerListDto> result;

        /// <summary>
        /// 科目
        /// </summary>
        Ac_Bas_Account_Dto Atype;

        /// <summary>
        /// 账本币种
        /// </summary>
        List<Ac_Bas_Currency_Dto> currencyList;

        /// <summary>
        /// 账套启用开账年份
        /// </summary>
        int openYear;

        /// <summary>
        /// 选中字典的父级别 是否按补助类型分组
        /// </summary>
        bool IsGroupBySupplementary;

        /// <summary>
        /// 凭证字
        /// </summary>
        string[] VoucherType = { "", "记", "收", "付", "转" };

        #endregion 参数

        #region 查询列表

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public List<SubsidiaryLedgerListDto> GetPageList(SubsidiaryLedgerListQueryParams par)
        {
            // The fields set here are read by all later private methods, so they must be assigned
            // before DataProcessing runs. Each call overwrites the previous call's state.
            this.par = par;
            if (this.currencyList == null) { this.currencyList = CacheCurrency.Data; }
            // First yields null when no account matches par.Aid, and the next check turns that
            // into an exception.
            Atype = ObjectMapper.Mapping<Ac_Bas_Account_Dto>(DbManger.BizDb.Queryable<Ac_Bas_Account_Db>().First(p => p.Id == par.Aid));
            if (Atype == null) { throw new Exception("科目不存在"); }
            // openYear is the fiscal year of the period where the books started, or 0 when there
            // is none. SumProcessing adds the opening year-to-date borrow and loan columns only to
            // cumulative rows of that year.
            this.openYear = PeriodService.GetStartUsingPeroidInfo(par.Sid)?.FYear ?? 0;

            // Reset on every call because Print reuses the instance across accounts. Grouping by
            // auxiliary values turns on only for a leaf account (SonNum 0) that checks at least
            // one auxiliary type, and only when a positive Bid, Did, Eid or Pid was passed. It
            // then narrows the opening and voucher queries to that exact combination.
            this.IsGroupBySupplementary = false;

            if (par.IsGroupBySupplementary && Atype.SonNum == 0)
            {
                if (Atype.CheckBtype || Atype.CheckDepartment || Atype.CheckEmployee || Atype.CheckPtype)
                {
                    if (par.Bid > 0 || par.Did > 0 || par.Eid > 0 || par.Pid > 0)
                    {
                        IsGroupBySupplementary = true;
                    }
                }
            }
            DataProcessing();
            return result;
        }

        /// <summary>
        /// Combines opening rows and in-range voucher lines into result. Opening rows are fetched
        /// first because the first movement of each chain takes its previous balance from an
        /// opening row.
        /// </summary>
        private void DataProcessing()
        {
            var InitData = GetInitData();
            var currentData = GetBillCurrentData();
            this.result = new List<SubsidiaryLedgerListDto>();
            // Two-column books across all currencies keep a separate balance chain for each Cid
            // found among the movements.
            if (par.Cid == -1 && par.BookFormats == BookFormat.两栏式)
            {
                //期初没数据，但是有发生数据的币种
                int[] notExist = currentData.GroupBy(s => s.Cid).Select(s => s.Key).ToArray();
                // Drops opening rows that are zero and have no movements. Stepping i back after
                // RemoveAt keeps the next element from being skipped.
                for (int i = 0; i < InitData.Count; i++)
                {
                    if (InitData[i].Total == 0 && !notExist.Contains(InitData[i].Cid))
                    {
                        InitData.RemoveAt(i);
                        i--;
                    }
                }
                // For each currency, the first line continues from that currency's opening row and
                // each later line from the line before it. First throws when a currency has
                // movements but no opening row.
                foreach (int cid in notExist)
                {
                    List<SubsidiaryLedgerListDto> list = currentData.Where(s => s.Cid == cid).ToList();
                    for (int i = 0; i < list.Count; i++)
                    {
                        SubsidiaryLedgerListDto x1;
                        SubsidiaryLedgerListDto s1 = list[i];
                        if (i == 0)
                        {
                            x1 = InitData.First(s => s.Cid == cid);
                        }
                        else
                        {
                            x1 = list[i - 1];
                        }
                        s1.SortId = i + 1;
                        LineProcessing(x1, s1, cid);
                    }
                }
                SumProcessing(currentData, InitData);
                return;
            }

            // Every other format runs one chain starting at the first opening row. A request for
            // all currencies (-1) stamps the lines with Cid 0, which matches the Cid MergeInit
            // gives a single opening row, so SumProcessing can find it.
            int cid1 = par.Cid == -1 ? 0 : par.Cid;
            for (int i = 0; i < currentData.Count; i++)
            {
                SubsidiaryLedgerListDto x2;
                SubsidiaryLedgerListDto s2 = currentData[i];
                if (i == 0)
                {
                    x2 = InitData[0];
                }
                else
                {
                    x2 = currentData[i - 1];
                }
                s2.SortId = i + 1;
                LineProcessing(x2, s2, cid1);
            }
            SumProcessing(currentData, InitData);
        }

        /// <summary>
        /// 行的处理
        /// </summary>
        /// <param name="previous">上一行数据</param>
        /// <param name="current">本行数据</param>
        private void LineProcessing(SubsidiaryLedgerListDto previous, SubsidiaryLedgerListDto current, int cid)
        {
            // VoucherNoStr joins the VoucherType entry picked by Type with the voucher number,
            // using an underscore. A Type outside 0–4 throws on the array index.
            current.VoucherNoStr = $"{VoucherType[(int)current.Type]}_{current.VoucherNo}";
            current.Cid = cid;

            // The Y amounts take the line's Total on whichever side has a nonzero amount. For
            // example, a line with LoanTotal 40 and Total 35 gets LoanTotalY 35 and BorrowTotalY
            // 0.
            current.LoanTotalY = current.LoanTotal != 0 ? (current.Total) : 0;
            current.BorrowTotalY = current.BorrowTotal != 0 ? (current.Total) : 0;
            // Direction decides which side raises the balance: when true, loans add and borrows
            // subtract; otherwise the reverse. Example with Direction false: previous Total 100,
            // BorrowTotal 30 and LoanTotal 0 give Total 130, and a Qty of 5 on the borrow side
            // moves BalanceQty from 10 to 15.
            if (Atype.Direction)
            {
                current.Total = previous.Total + current.LoanTotal - current.BorrowTotal;
                current.TotalY = previous.TotalY + current.LoanTotalY - current.BorrowTotalY;
                current.BalanceQty = previous.BalanceQty + (current.LoanTotal != 0 ? current.Qty : (-current.Qty));
            }
            else
            {
                current.Total = previous.Total + current.BorrowTotal - current.LoanTotal;
                current.TotalY = previous.TotalY + (current.BorrowTotalY) - (current.LoanTotalY);

                current.BalanceQty = previous.BalanceQty + (current.BorrowTotal != 0 ? current.Qty : (-current.Qty));
            }

            //余额数量要用每次点击出来的那一条的数量加余额数量之后才是对应的余额数量
            current.BorrowQty = current.BorrowTotal != 0 ? current.Qty : 0;
            // Quantities are split onto the side whose amount is nonzero, for the month and year
            // sums later.
            current.LoanQty = current.LoanTotal != 0 ? current.Qty : 0;
            // Unit price is balance over quantity, e.g. 130 / 15 ≈ 8.67. A zero quantity yields 0
            // instead of dividing.
            current.Price = current.BalanceQty != 0 ? (current.Total / current.BalanceQty) : 0m;
        }

        /// <summary>
        ///  统计处理本月合计，本年累计、添加数据到返回集合
        /// </summary>
        /// <param name="currentData">现有的所有数据</param>
        private void SumProcessing(List<SubsidiaryLedgerListDto> currentData, List<SubsidiaryLedgerListDto> initData)
        {
            // Month rows sum each Cid, year and month. SortId 10000000 places them after that
            // month's detail lines, and the year-to-date rows at 10000010 follow them. Ordering by
            // Cid, year and month lets the loop below walk each currency's months in time order.
            var MonthData = currentData
                .GroupBy(x => new { x.Cid, x.FYear, x.FMonth })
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
                    LoanQty = s.Sum(p => p.LoanQty),
                })
                .OrderBy(p => p.Cid)
                .ThenBy(p => p.FYear)
                .ThenBy(p => p.FMonth)
                .ToList();
            // monthAnnual collects year-to-date rows in MonthData order. annualAll holds the
            // balance base carried into a new year, and monthAll is the base used for the current
            // month.
            List<SubsidiaryLedgerListDto> monthAnnual = new List<SubsidiaryLedgerListDto>();
            SubsidiaryLedgerListDto monthAll = null;
            SubsidiaryLedgerListDto annualAll = null;
            // minYear starts at the earliest year present. With no months it is 0 and the loop
            // does nothing.
            int minYear = MonthData.Count > 0 ? MonthData.Min(s => s.FYear) : 0;
            foreach (var item in MonthData)
            {
                // withMonths is every month of the same currency and year up to and including this
                // one, so its sums are year-to-date figures.
                var withMonths = MonthData.Where(s => s.Cid == item.Cid && s.FYear == item.FYear && s.FMonth <= item.FMonth);
                // On a currency change the carried base is cleared and the year reset, so the new
                // currency starts from its own opening row.
                if (monthAnnual.Count > 0 && monthAnnual[monthAnnual.Count - 1].Cid != item.Cid)
                {
                    annualAll = null;
                    minYear = item.FYear;
                }
                //年度累计金额= 年初数（本年首月“本月合计“行上一行的 ”合计金额“、”合计数量“）+ 当年累计发生额

                //首次查询或者是年初  取修改之前的值
                if (minYear == item.FYear)
                {
                    // Within a currency's first year the base is that currency's opening row. In
                    // later years annualAll, once set, stays the base for every month of that
                    // year. Example: after a year change annualAll becomes the last year-to-date
                    // row, say Total 1180, and each month of the new year adds its own
                    // year-to-date net to 1180.
                    monthAll = (annualAll == null) ? initData.First(s => s.Cid == item.Cid) : annualAll;
                }
                else
                {
                    // On a year change the last year-to-date row, whose Total is the previous
                    // year's closing balance, becomes the base. An empty row is used when none
                    // exists yet.
                    annualAll = monthAnnual.Count > 0 ? monthAnnual[monthAnnual.Count - 1] : new SubsidiaryLedgerListDto();
                    monthAll = annualAll;
                }
                // Recording the year here makes the following months of the same year take the
                // first branch and keep the same base.
                minYear = item.FYear;

                SubsidiaryLedgerListDto monthAnnualone = new SubsidiaryLedgerListDto
                {
                    DetailsComment = "本年累计",
                    SortId = 10000010,
                    Cid = item.Cid,
                    FYear = item.FYear,
                    FMonth = item.FMonth,
                    BorrowTotal = withMonths.Sum(s => s.BorrowTotal),
                    BorrowTotalY = withMonths.Sum(s => s.BorrowTotalY),
                    LoanTotal = withMonths.Sum(s => s.LoanTotal),
                    LoanTotalY = withMonths.Sum(s => s.LoanTotalY),
                    BorrowQty = withMonths.Sum(s => s.BorrowQty),
                    LoanQty = withMonths.Sum(s => s.LoanQty)
                };
                // Year-to-date balance is the base plus the net of the summed sides by Direction.
                // Example with Direction true: base 1000, LoanTotal 300 and BorrowTotal 120 give
                // 1180. TotalY and BalanceQty follow the same rule.
                monthAnnualone.Total = monthAll.Total + (Atype.Direction ?
                   (monthAnnualone.LoanTotal - monthAnnualone.BorrowTotal) : (monthAnnualone.BorrowTotal - monthAnnualone.LoanTotal)
                   );
                monthAnnualone.TotalY = monthAll.TotalY + (Atype.Direction ?
                    (monthAnnualone.LoanTotalY - monthAnnualone.BorrowTotalY) : (monthAnnualone.BorrowTotalY - monthAnnualone.LoanTotalY)
                    );
                monthAnnualone.BalanceQty = monthAll.BalanceQty + (Atype.Direction ?
                    (monthAnnualone.LoanQty - monthAnnualone.BorrowQty) : (monthAnnualone.BorrowQty - monthAnnualone.LoanQty)
                    );
                // A zero quantity gives price 0.
                monthAnnualone.Price = monthAnnualone.BalanceQty != 0 ? monthAnnualone.Total / monthAnnualone.BalanceQty : 0;

                //此处的显示是数据变更后再计算
                item.Total = monthAnnualone.Total;
                // The month total row shows the same month-end balance, quantity and price as its
                // year-to-date row.
                item.TotalY = monthAnnualone.TotalY;
                item.BalanceQty = monthAnnualone.BalanceQty;
                item.Price = monthAnnualone.Price;

                //年初数
                monthAnnualone.BorrowTotal += item.FYear == openYear ? monthAll.BorrowTotal : 0;
                // In the year the books were opened, the base row's year-to-date borrow, loan and
                // quantity figures are added to the cumulative columns. This runs after the
                // balance is computed, so the balance does not count them twice. It also reads the
                // opening row's columns before the Fill below clears them.
                monthAnnualone.BorrowTotalY += item.FYear == openYear ? monthAll.BorrowTotalY : 0;
                monthAnnualone.LoanTotal += item.FYear == openYear ? monthAll.LoanTotal : 0;
                monthAnnualone.LoanTotalY += item.FYear == openYear ? monthAll.LoanTotalY : 0;
                monthAnnualone.BorrowQty += item.FYear == openYear ? monthAll.BorrowQty : 0;
                monthAnnualone.LoanQty += item.FYear == openYear ? monthAll.LoanQty : 0;
                monthAnnual.Add(monthAnnualone);
            }

            // The four row sets are merged and ordered by currency, year, month and SortId. The
            // opening row keeps SortId -1 and is not given a year or month here, so it sorts
            // before its currency's movements.
            var resultAll = currentData
                .Union(initData)
                .Union(MonthData)
                .Union(monthAnnual);
            result = resultAll.OrderBy(s => s.Cid)
                .ThenBy(s => s.FYear)
                .ThenBy(s => s.FMonth)
                .ThenBy(s => s.SortId)
                .ToList();

            // Auxiliary names are looked up only in this case, because only then does the voucher
            // query select Bid, Did, Eid and Pid.
            if (par.DisplaySupplementary)
            {
                result.SetFullName(s => s.Eid, s => s.efullname, BasType.Etype);
                result.SetFullName(s => s.Bid, s => s.bfullname, BasType.Btype);
                result.SetFullName(s => s.Did, s => s.dfullname, BasType.Dtype);
                result.SetFullName(s => s.Pid, s => s.pfullname, BasType.Ptype);
            }

            // SameDirection comes from the cached financial parameters. When it is false, negative
            // balances are shown as positive with the direction flipped.
            bool isSelect = CacheFinancialParameterSetting.Data.SameDirection;
            result.Fill(x =>
            {
                // 0 金额不显示方向
                if (x.SortId == -1)
                {
                    // The opening row keeps only its balance. Its borrow, loan and quantity
                    // columns, already used for the year-to-date rows, are cleared for display.
                    x.BorrowTotal = 0;
                    x.BorrowTotalY = 0;
                    x.LoanTotal = 0;
                    x.LoanTotalY = 0;
                    x.BorrowQty = 0;
                    x.LoanQty = 0;

                }


                x.Direction = Atype.Direction ? 1 : -1;
                if (isSelect)
                {
                    x.Direction = Atype.Direction ? 1 : -1;
                }
                else
                {
                    // Example with Direction true: Total -50 becomes 50 with Direction -1, and
                    // TotalY and BalanceQty change sign.
                    if (x.Total < 0)
                    {
                        x.Direction = Atype.Direction ? -1 : 1;
                        x.Total = Math.Abs(x.Total);
                        x.TotalY = (-1) * x.TotalY;
                        x.BalanceQty = (-1) * x.BalanceQty;
                    }
                }
                // Any zero balance reports direction 0, whatever the setting.
                x.Direction = x.Total == 0 ? 0 : x.Direction;

                // Every row is stamped with the requested account id.
                x.Aid = par.Aid;

            });
        }

        #endregion 查询列表

        #region 期初处理

        /// <summary>
        /// Opening balances for a parent account: sums the opening rows of every leaf account whose
        /// TypeId begins with the parent's TypeId. A leaf's amount is added when its Direction
        /// matches the parent's and subtracted otherwise, so a leaf with the opposite direction and
        /// IniTotal 50 contributes -50.
        /// </summary>
        private List<FinanceInitDto> GetFinanceInitParent()
        {
            string sqlCustom = string.Empty, whereCustom = string.Empty, groupBySql = string.Empty;
            // A specific currency filters the opening rows. All-currency multi-column books
            // instead group by Cid, so GetInitData can match one row per currency.
            if (par.Cid != -1)
            {
                whereCustom += $" AND a.Cid = {par.Cid} ";
            }
            if (par.BookFormats == BookFormat.多栏式 && par.Cid == -1)
            {
                sqlCustom += " a.Cid, ";
                groupBySql += " GROUP BY a.Cid";
            }
            var sql = $@"
            select {sqlCustom}
				SUM( case when @direction = b.Direction then IniTotal else -IniTotal end) YearTotal , 
				SUM( case when @direction = b.Direction then IniTotalY else -IniTotalY end) YearTotalY ,
				SUM( case when @direction = b.Direction then IniQty else -IniQty end) IniQty  
            from Ac_Bas_Finance_Init a
            join  (
				select id,Direction from Ac_Bas_Account where sid = @sid and  left( TypeId, LEN(@parentTypeId)) = @parentTypeId AND SonNum = 0
            ) b on a.sid = @sid AND a.Aid = b.Id {whereCustom}
		    {groupBySql}  ";
            return DbManger.Ado.SqlQuery<FinanceInitDto>(sql, new { direction = Atype.Direction ? 1 : 0, sid = par.Sid, parentTypeId = Atype.TypeId }).ToList();
        }
        /// <summary>
        /// 补助核算 统计父级
        /// </summary>
        /// <returns></returns>
        private List<FinanceInitDto> GetFinanceInitAuxiliaryParent()
        {
            // Same parent-level sum as GetFinanceInitParent, but taken from the auxiliary item
            // rows (c) so the Bid, Pid, Did and Eid restrictions can apply.
            string sqlCustom = string.Empty, whereCustom = string.Empty, groupBySql = string.Empty;

            if (par.Cid != -1)
            {
                whereCustom += $" AND a.Cid = {par.Cid} ";
            }
            if (par.BookFormats == BookFormat.多栏式 && par.Cid == -1)
            {
                sqlCustom += " a.Cid, ";
                groupBySql += " GROUP BY a.Cid";
            }

            // Each non-empty id list adds the condition built by
            // SqlFunExtension.PermissionFiltering on the matching item column.
            if (!par.IdBtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "   AND " + SqlFunExtension.PermissionFiltering(par.IdBtype, "c.Bid", BaseInfoType.业务伙伴, true, 0);
            }
            if (!par.IdPtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "   AND " + SqlFunExtension.PermissionFiltering(par.IdPtype, "c.Pid", BaseInfoType.Ptype, true, 0);
            }
            if (!par.IdDepartment.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "   AND " + SqlFunExtension.PermissionFiltering(par.IdDepartment, "c.Did", BaseInfoType.部门, true, 0);
            }
            if (!par.IdEmployee.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "   AND " + SqlFunExtension.PermissionFiltering(par.IdEmployee, "c.Eid", BaseInfoType.员工, true, 0);
            }

            var sql = $@"
            SELECT {sqlCustom}
				SUM( case when @direction = b.Direction then c.IniTotal else -c.IniTotal end) YearTotal, 
				SUM( case when @direction = b.Direction then c.IniTotalY else -c.IniTotalY end) YearTotalY ,
				SUM( case when @direction = b.Direction then c.IniQty else -c.IniQty end) IniQty  
            FROM Ac_Bas_Finance_Init a
            JOIN  (
				select id,Direction from Ac_Bas_Account where sid = @sid and  left( TypeId, LEN(@parentTypeId)) = @parentTypeId AND SonNum = 0
            ) b on a.Aid = b.Id 
			JOIN Ac_Bas_Finance_Init_Item c ON a.Id = c.Mid {whereCustom}
		    {groupBySql}  ";
            return DbManger.Ado.SqlQuery<FinanceInitDto>(sql, new { direction = Atype.Direction ? 1 : 0, sid = par.Sid, parentTypeId = Atype.TypeId }).ToList();
        }

        /// <summary>
        /// 留意是否多栏式的传入的期初数与二级科目的 合计数的变化
        /// </summary>
        /// <returns></returns>
        private List<FinanceInitDto> GetFinanceInit()
        {
            // Grouped auxiliary views need the item-level opening figures, so they go through
            // GetFinanceInitAuxiliary.
            if (IsGroupBySupplementary)
            {
                return GetFinanceInitAuxiliary();
            }
            string sqlCustom = string.Empty, whereCustom = string.Empty, groupBySql = string.Empty;
            // For a leaf account, YearTotal, YearBorrow and YearLoan are summed from the account's
            // own opening rows, optionally limited to one currency.
            whereCustom = $"a.Sid = {par.Sid} AND a.Aid = {Atype.Id} ";
            if (par.Cid != -1)
            {
                whereCustom += $" AND a.Cid = {par.Cid} ";
            }

            // Multi-column books also need the Y columns, grouped per Cid when all currencies are
            // requested.
            if (par.BookFormats == BookFormat.多栏式)
            {
                sqlCustom += @" 
                    , SUM( a.YearTotalY)YearTotalY, SUM(a.YearBorrowY )YearBorrowY, SUM(a.YearLoanY )YearLoanY";

                if (par.Cid == -1)
                {
                    sqlCustom += " ,a.Cid ";
                    groupBySql += " GROUP BY a.Cid";
                }
            }
            else if (par.BookFormats == BookFormat.数量金额式)
            {
                // The quantity format takes IniQty from the item rows, through a subquery that
                // repeats the same filter.
                sqlCustom += $@"  ,
	                    IniQty = (
		                    SELECT  SUM(b.IniQty)
		                    FROM dbo.Ac_Bas_Finance_Init a 
		                    LEFT JOIN dbo.Ac_Bas_Finance_Init_Item b ON a.Id = b.Mid
		                    WHERE     {whereCustom}  )";
            }
            var sqlData = $@"
            SELECT  
	            SUM( a.YearTotal)YearTotal, SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan {sqlCustom}
            FROM dbo.Ac_Bas_Finance_Init a 
            WHERE {whereCustom}
            {groupBySql}   ";
            return DbManger.SqlQueryable<FinanceInitDto>(sqlData).ToList();
        }

        /// <summary>
        /// 留意是否多栏式的传入的期初数与二级科目的 合计数的变化
        /// </summary>
        /// <returns></returns>
        private List<FinanceInitDto> GetFinanceInitAuxiliary()
        {
            // Opening figures for a leaf account are summed from its item rows, so the auxiliary
            // filters can apply.
            string sqlCustom = string.Empty, whereCustom = string.Empty, groupBySql = string.Empty;
            whereCustom = $"a.Sid = {par.Sid} AND a.Aid = {Atype.Id} ";
            if (par.Cid != -1)
            {
                whereCustom += $" AND a.Cid = {par.Cid} ";
            }

            if (!par.IdBtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdBtype, "b.Bid", BaseInfoType.业务伙伴, true, 0);
            }
            if (!par.IdPtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdPtype, "b.Pid", BaseInfoType.Ptype, true, 0);
            }
            if (!par.IdDepartment.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdDepartment, "b.Did", BaseInfoType.部门, true, 0);
            }
            if (!par.IdEmployee.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdEmployee, "b.Eid", BaseInfoType.员工, true, 0);
            }
            // When grouping by auxiliary values, only positive ids are pinned to exact matches. A
            // zero id leaves that column unfiltered.
            if (IsGroupBySupplementary)
            {
                whereCustom += $"{(par.Bid > 0 ? " AND b.Bid = " + par.Bid : string.Empty)}" +
                      $"{(par.Did > 0 ? " AND b.Did = " + par.Did : string.Empty)}" +
                      $"{(par.Eid > 0 ? " AND b.Eid = " + par.Eid : string.Empty)}" +
                      $"{(par.Pid > 0 ? " AND b.Pid = " + par.Pid : string.Empty)} ";
            }


            if (par.BookFormats == BookFormat.多栏式)
            {
                sqlCustom += @" 
                    , SUM( b.YearTotalY)YearTotalY, SUM(b.YearBorrowY )YearBorrowY, SUM(b.YearLoanY )YearLoanY";

                if (par.Cid == -1)
                {
                    sqlCustom += " ,a.Cid ";
                    groupBySql += " GROUP BY a.Cid";
                }
            }
            else if (par.BookFormats == BookFormat.数量金额式)
            {
                // The quantity format adds the summed item IniQty.
                sqlCustom += $@" , SUM( b.IniQty)IniQty ";
            }
            var sqlData = $@"
            SELECT  
	            SUM( b.YearTotal)YearTotal  , SUM(b.YearBorrow )YearBorrow,   SUM(b.YearLoan )YearLoan  {sqlCustom}
            FROM dbo.Ac_Bas_Finance_Init a 
            JOIN Ac_Bas_Finance_Init_Item b ON a.Id = b.Mid 
            WHERE {whereCustom}
            {groupBySql}   ";
            return DbManger.SqlQueryable<FinanceInitDto>(sqlData).ToList();
        }

        /// <summary>
        /// Sums movements from vouchers dated before BillDateStart into one row, or one per Cid for
        /// all-currency multi-column books. GetInitData adds them to the opening-setup balance to
        /// get the balance at the start of the range.
        /// </summary>
        private List<BillInitDto> GetBillInit()
        {
            string sqlCustom = string.Empty, whereCustom = string.Empty, groupBySql = string.Empty;
            if (par.Cid == -1 && par.BookFormats == BookFormat.多栏式)
            {
                sqlCustom += @", b.cid ";
                groupBySql += " GROUP BY b.cid ";
            }
            // IncludeUnbookkeptVouchers widens the state filter from 3 to 0 and 3, and RedState 0
            // is required either way. The clause ends on b.Aid so that the next branch supplies
            // the comparison.
            whereCustom = $@" a.Sid = {par.Sid} AND a.BillDate < '{par.BillDateStart.Format("yyyy-MM-dd")}' AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid  ";
            // A parent account takes all leaf accounts under its TypeId prefix. A leaf account
            // matches its own id.
            if (Atype.SonNum > 0)
            {
                whereCustom += $" IN (  select id from Ac_Bas_Account where sid = {par.Sid} and  left( TypeId, LEN('{Atype.TypeId}')) = '{Atype.TypeId}' AND SonNum = 0) ";
            }
            else
            {
                whereCustom += $" = {Atype.Id} ";
            }

            if (par.Cid != -1)
            {
                // Currencies 0 and 1 are treated as one, so a request for either matches both. Any
                // higher Cid matches exactly.
                whereCustom += par.Cid > 1 ? (" AND b.Cid = " + par.Cid) : " AND b.Cid In (0,1) ";
            }
            if (!par.IdBtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdBtype, "b.Bid", BaseInfoType.业务伙伴, true, 0);
            }
            if (!par.IdPtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdPtype, "b.Pid", BaseInfoType.Ptype, true, 0);
            }
            if (!par.IdDepartment.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdDepartment, "b.Did", BaseInfoType.部门, true, 0);
            }
            if (!par.IdEmployee.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdEmployee, "b.Eid", BaseInfoType.员工, true, 0);
            }

            if (IsGroupBySupplementary)
            {
                whereCustom += $"{(par.Bid > 0 ? " AND b.Bid = " + par.Bid : string.Empty)}" +
                      $"{(par.Did > 0 ? " AND b.Did = " + par.Did : string.Empty)}" +
                      $"{(par.Eid > 0 ? " AND b.Eid = " + par.Eid : string.Empty)}" +
                      $"{(par.Pid > 0 ? " AND b.Pid = " + par.Pid : string.Empty)} ";
            }

            if (par.BookFormats == BookFormat.数量金额式)
            {
                // Quantity is signed by side: with Direction 0, borrow-side quantities add and
                // loan-side ones subtract; otherwise the reverse.
                sqlCustom += @", CASE WHEN  " +
                                 Convert.ToInt32(Atype.Direction) +
                    @" = 0 THEN SUM(CASE WHEN b.BorrowTotal != 0 THEN b.Qty ELSE - b.Qty END   )
                        ELSE SUM(CASE WHEN b.LoanTotal != 0 THEN b.Qty ELSE - b.Qty END   ) END AS  Qty ";
            }

            // Total is the net by Direction, e.g. Direction 0 with BorrowTotal 300 and LoanTotal
            // 120 gives 180. TotalY signs each line's Total by which side is nonzero. The side
            // columns are summed separately for MergeInit.
            var sql = $@"SELECT 
                    CASE WHEN {Convert.ToInt32(Atype.Direction)} = 0 THEN SUM( b.BorrowTotal - b.LoanTotal) ELSE  SUM( b.LoanTotal - b.BorrowTotal) END AS  Total,
                    CASE WHEN {Convert.ToInt32(Atype.Direction)} = 0 THEN SUM(CASE WHEN b.BorrowTotal != 0 THEN b.Total ELSE - b.Total END   )
	                    ELSE  SUM(CASE WHEN b.LoanTotal != 0 THEN b.Total ELSE - b.Total END   ) END AS  TotalY,
	                SUM(CASE WHEN BorrowTotal != 0 THEN Qty ELSE 0 END ) AS BorrowQty ,
	                SUM(BorrowTotal) AS BorrowTotal ,
	                SUM(CASE WHEN BorrowTotal != 0 THEN Total ELSE 0 END ) AS BorrowTotalY ,
	                SUM(CASE WHEN LoanTotal != 0 THEN Qty ELSE 0 END ) AS LoanQty ,
	                SUM(LoanTotal) AS LoanTotal ,
	                SUM(CASE WHEN LoanTotal != 0 THEN Total ELSE 0 END ) AS LoanTotalY 
                    {sqlCustom}
                    FROM dbo.Ac_Bill_Voucher_Index a 
                    JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                    WHERE {whereCustom}
                    {groupBySql} ";

            return DbManger.SqlQueryable<BillInitDto>(sql).ToList();
        }

        /// <summary>
        /// 获取期初信息
        /// </summary>
        /// <returns></returns>
        private List<SubsidiaryLedgerListDto> GetInitData()
        {
            // Any non-empty id list switches to the item-level opening queries. Leaf or parent is
            // then chosen by SonNum.
            List<FinanceInitDto> FinanceInit = new();
            if (!par.IdBtype.IsNullOrEmpty() || !par.IdPtype.IsNullOrEmpty() || !par.IdDepartment.IsNullOrEmpty() || !par.IdEmployee.IsNullOrEmpty())
            {
                FinanceInit = Atype.SonNum == 0 ? GetFinanceInitAuxiliary() : GetFinanceInitAuxiliaryParent();
            }
            else
            {
                FinanceInit = Atype.SonNum == 0 ? GetFinanceInit() : GetFinanceInitParent();
            }
            List<BillInitDto> billInit = GetBillInit();

            List<SubsidiaryLedgerListDto> finalyResult = new List<SubsidiaryLedgerListDto>();
            // All-currency multi-column books get one opening row per cached currency. Empty
            // records stand in with zero figures where a currency has no opening-setup or
            // prior-voucher sum.
            if (par.BookFormats == BookFormat.多栏式 && par.Cid == -1)
            {
                foreach (var currency in currencyList)
                {
                    //币种对应的金额数据
                    FinanceInitDto finace = FinanceInit.FirstOrDefault(s => s.Cid == currency.cid) ?? new FinanceInitDto();
                    BillInitDto bill = billInit.FirstOrDefault(s => s.Cid == currency.cid) ?? new BillInitDto();
                    //合并不同数据
                    SubsidiaryLedgerListDto sl = MergeInit(finace, bill, currency.cid);
                    finalyResult.Add(sl);
                }
                return finalyResult;
            }

            // Otherwise a single opening row is built from the first result of each query, or from
            // an empty record when a query returned nothing.
            var finace1 = FinanceInit.Count > 0 ? FinanceInit[0] : new FinanceInitDto();
            var bill1 = billInit.Count > 0 ? billInit[0] : new BillInitDto();
            var sl1 = MergeInit(finace1, bill1, par.Cid);
            finalyResult.Add(sl1);
            return finalyResult;
        }

        /// <summary>
        /// 合并期初数据
        /// </summary>
        private SubsidiaryLedgerListDto MergeInit(FinanceInitDto finance, BillInitDto bill, int cid = 0)
        {
            // Cid -1 becomes 0 so that the opening row's Cid matches the one DataProcessing gives
            // the movements.
            SubsidiaryLedgerListDto sl = new SubsidiaryLedgerListDto();
            sl.Cid = cid < 0 ? 0 : cid;
            sl.DetailsComment = ("期初");
            // Balance is the beginning-of-year YearTotal plus the year-to-date net by Direction,
            // plus the prior-voucher net. Example with Direction false: YearTotal 1000, YearBorrow
            // 200, YearLoan 50 and bill.Total 30 give 1000 + 150 + 30 = 1180.
            sl.Total = finance.YearTotal + (
                Atype.Direction ? (finance.YearLoan - finance.YearBorrow) : (finance.YearBorrow - finance.YearLoan)
            );
            sl.TotalY = finance.YearTotalY + (
               Atype.Direction ? (finance.YearLoanY - finance.YearBorrowY) : (finance.YearBorrowY - finance.YearLoanY)
            );

            sl.Total = sl.Total + bill.Total;
            sl.TotalY = sl.TotalY + bill.TotalY;
            // Quantity merges the same way, and a zero quantity gives price 0.
            sl.BalanceQty = finance.IniQty + bill.Qty;
            sl.Price = sl.BalanceQty != 0 ? sl.Total / sl.BalanceQty : 0;


            // The side columns carry year-to-date amounts for SumProcessing's opening-year
            // adjustment. The opening quantity goes to the borrow side when Direction is false and
            // to the loan side when it is true.
            sl.BorrowTotal = finance.YearBorrow + bill.BorrowTotal;
            sl.BorrowTotalY = finance.YearBorrowY + bill.BorrowTotalY;
            sl.LoanTotal = finance.YearLoan + bill.LoanTotal;
            sl.LoanTotalY = finance.YearLoanY + bill.LoanTotalY;
            sl.BorrowQty = (!Atype.Direction ? finance.IniQty : 0) + bill.BorrowQty;
            sl.LoanQty = (Atype.Direction ? finance.IniQty : 0) + bill.LoanQty;
            // SortId -1 marks the opening row: it sorts first, and its side columns are cleared
            // for display.
            sl.SortId = -1;

            return sl;
        }
        #endregion 期初处理

        #region 凭证发生额处理

        /// <summary>
        /// 获取凭证的发生额，即期间内的发生数据
        /// </summary>
        /// <returns></returns>
        private List<SubsidiaryLedgerListDto> GetBillCurrentData()
        {
            // Fetches voucher lines dated within the range, taking the fiscal year and month from
            // the period whose date span contains BillDate. Rate 0 is returned as 1.
            string sqlCustom = string.Empty, whereCustom = string.Empty;

            string withSql = string.Empty;
            string withEndSql = string.Empty;
            if (par.Cid == -1 && par.BookFormats == BookFormat.多栏式)
            {
                // All-currency multi-column books report Cid 0 as 1.
                sqlCustom += " ,CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END AS Cid ";
            }
            if (par.DisplaySupplementary)
            {
                sqlCustom += " ,b.Bid,b.Did,b.Eid,b.Pid";
            }
            if (par.DisplayOppositeAccount)
            {
                // OtherAccountStr lists the distinct code:name pairs of the voucher's lines on the
                // other side. If this line has no borrow amount it picks lines with no loan
                // amount, and vice versa. FOR XML PATH joins them with commas, and STUFF removes
                // the leading comma.
                sqlCustom += @",(
		            SELECT STUFF ((SELECT 
			            DISTINCT ',' + v2.UserCode + ':' + v2.FullName
		            FROM Ac_Bill_Voucher_Item v1 
		            JOIN dbo.Ac_Bas_Account v2 ON v1.Aid = v2.Id
		            WHERE mid =  b.Mid AND ( CASE when b.BorrowTotal = 0 THEN v1.LoanTotal ELSE v1.BorrowTotal END ) = 0 
		            FOR XML PATH('')), 1, 1, '')
	            ) AS OtherAccountStr ";
            }
            whereCustom += $" a.Sid = {par.Sid} AND a.BillDate BETWEEN '{par.BillDateStart.Format("yyyy-MM-dd")}'AND  '{par.BillDateEnd.Format("yyyy-MM-dd")}' AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  ";

            // For a parent account the leaf ids go into a temporary table. The main query is
            // wrapped as a subquery joined to it on AId, and the table is dropped in the same
            // batch.
            if (Atype.SonNum > 0)
            {
                withSql = $"CREATE TABLE #Ac_Bas_Account (Id INT);   INSERT INTO #Ac_Bas_Account select id from Ac_Bas_Account where sid = {par.Sid} and  left( TypeId, LEN('{Atype.TypeId}')) = '{Atype.TypeId}' AND SonNum = 0 ; select * from ( ";
                withEndSql = @"  ) t JOIN #Ac_Bas_Account d ON t.AId = d.id 
                    DROP TABLE #Ac_Bas_Account ";
            }
            else
            {
                whereCustom += $" AND b.Aid = {Atype.Id} ";
            }

            if (par.Cid != -1)
            {
                whereCustom += par.Cid > 1 ? (" AND b.Cid = " + par.Cid) : " AND b.Cid In (0,1) ";
            }

            if (!par.IdBtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdBtype, "b.Bid", BaseInfoType.业务伙伴, true, 0);
            }
            if (!par.IdPtype.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdPtype, "b.Pid", BaseInfoType.Ptype, true, 0);
            }
            if (!par.IdDepartment.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdDepartment, "b.Did", BaseInfoType.部门, true, 0);
            }
            if (!par.IdEmployee.IsNullOrEmpty())
            {
                whereCustom += Environment.NewLine + "                AND " + SqlFunExtension.PermissionFiltering(par.IdEmployee, "b.Eid", BaseInfoType.员工, true, 0);
            }
            if (IsGroupBySupplementary)
            {
                whereCustom += $"{(par.Bid > 0 ? " AND b.Bid = " + par.Bid : string.Empty)}" +
                      $"{(par.Did > 0 ? " AND b.Did = " + par.Did : string.Empty)}" +
                      $"{(par.Eid > 0 ? " AND b.Eid = " + par.Eid : string.Empty)}" +
                      $"{(par.Pid > 0 ? " AND b.Pid = " + par.Pid : string.Empty)} ";
            }
            var sql = withSql + $@"
                        SELECT 
	                        c.FYear,c.FMonth,
	                        a.Id AS VoucherId, CONVERT(VARCHAR(10),a.BillDate,120) BillDate ,a.VoucherNo,a.[Type] ,b.Aid,
	                        CASE b.Rate WHEN 0 THEN 1 ELSE b.Rate END AS Rate, b.Comment as DetailsComment, b.Total, b.BorrowTotal,b.LoanTotal,b.Qty 
                            {sqlCustom}
                        FROM dbo.Ac_Bill_Voucher_Index a 
                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                        JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData
                        WHERE {whereCustom} " + withEndSql;
            // Sorting in memory by Cid, BillDate and VoucherNo sets the order in which
            // DataProcessing chains balances. BillDate comes back from CONVERT style 120 as a
            // yyyy-MM-dd string, so text order matches date order.
            var list = DbManger.SqlQueryable<SubsidiaryLedgerListDto>(sql).ToList().OrderBy(p => p.Cid).ThenBy(p => p.BillDate).ThenBy(p => p.VoucherNo).ToList();
            return list;
        }

        #endregion 凭证发生额处理

        #region 辅助获取科目列表

        /// <summary>
        /// 获取科目列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<SubsidiaryLedgerListAtypeDto> GetAccountList(SubsidiaryLedgerListQueryParams par)
        {
            // Id is the Value built by the query: the account id, or Aid_Bid_Did_Eid_Pid for
            // auxiliary entries, which Print splits back apart.
            var list = (par.IsGroupBySupplementary ? QuerySupplementaryAccount(par) : QueryOriginalAccount(par)).Select(p =>
            {
                return new SubsidiaryLedgerListAtypeDto()
                {
                    FullName = p.FullName,
                    Id = p.Value
                };
            }).ToList();
            return list;
        }

        /// <summary>
        /// 获取大类科目列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<SubsidiaryLedgerListAtype> QueryOriginalAccount(SubsidiaryLedgerListQueryParams par)
        {
            string whereSql = string.Empty;
            // With both bounds given, the end code passes through EndAddOne and is compared with
            // <. With only an end bound it is compared with <=. par.UserCodeEnd is changed in
            // place, so the caller's object keeps the adjusted value.
            if (!par.UserCodeEnd.IsNullOrEmpty())
            {
                if (par.UserCodeStart.IsNullOrEmpty().Equals(par.UserCodeEnd.IsNullOrEmpty()))
                {
                    par.UserCodeEnd = par.UserCodeEnd.EndAddOne();
                    whereSql = @" UserCode <@userCodeEnd";
                }
                else
                {
                    whereSql = @" UserCode <=@userCodeEnd ";
                }
            }

            //查询出所有基础科目数据
            var data = DbManger.Queryable<Ac_Bas_Account_Db>()
                .Where(p => p.Sid == LoginUserInfo.Sid)
                .Where(p => p.IsStop == false && p.ParId != "00000")
                .WhereIF(!par.UserCodeStart.IsNullOrEmpty(), @" UserCode >=@userCodeStart ", new { userCodeStart = par.UserCodeStart })
                .WhereIF(!par.UserCodeEnd.IsNullOrEmpty(), whereSql, new { userCodeEnd = par.UserCodeEnd })
                .OrderBy(p => p.UserCode)
                .Select(p => new SubsidiaryLedgerListAtype
                {
                    Aid = p.Id,
                    FullName = p.FullName,
                    UserCode = p.UserCode,
                    CheckBtype = p.CheckBtype,
                    CheckDepartment = p.CheckDepartment,
                    CheckEmployee = p.CheckEmployee,
                    CheckPtype = p.CheckPtype
                }).ToList();

            // The display name is the code followed by the name, and Value is the account id as
            // text.
            data.ForEach(p =>
            {
                p.FullName = p.UserCode + " " + p.FullName;
                p.Value = p.Aid.ToString();
            });
            return data;
        }

        /// <summary>
        /// 获取补助核算科目列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<SubsidiaryLedgerListAtype> QuerySupplementaryAccount(SubsidiaryLedgerListQueryParams par)
        {
            //查询原始科目数据
            var originalAccountList = QueryOriginalAccount(par);
            // 期初 只能有今年度的数据，所以不需要去筛选年份
            var qureyInit = DbManger.BizDb.Queryable<Ac_Bas_Finance_Init_Db, Ac_Bas_Finance_Init_Item_Db>((p1, p) => p1.Id == p.Mid)
                .Where((p1, p) => originalAccountList.Select(s => s.Aid).Contains(p.Aid))
                .Where("([p].[Bid] > 0 OR [p].[Did] > 0 OR [p].[Eid] > 0 OR [p].[Pid] > 0)")
                .WhereIF(par.Cid != -1, (p1, p) => p1.Cid == par.Cid)
                .WhereIF(!par.IdBtype.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdBtype, "p.Bid", BaseInfoType.业务伙伴, true, 0))
                .WhereIF(!par.IdDepartment.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdDepartment, "p.Did", BaseInfoType.部门, true, 0))
                .WhereIF(!par.IdEmployee.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdEmployee, "p.Eid", BaseInfoType.员工, true, 0))
                .WhereIF(!par.IdPtype.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdPtype, "p.Pid", BaseInfoType.Ptype, true, 0))
                .GroupBy((p1, p) => new { p.Aid, p.Bid, p.Did, p.Eid, p.Pid })
                .Select((p1, p) => new SubsidiaryLedgerListAtype { Aid = p.Aid, Bid = p.Bid, Did = p.Did, Eid = p.Eid, Pid = p.Pid })
                .ToList();

            // 单据
            var qureyBill = DbManger.BizDb.Queryable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db>((p, p1) => p.Id == p1.Mid)
                .Where((p, p1) => p.BillDate <= par.BillDateEnd)
                .Where((p, p1) => originalAccountList.Select(s => s.Aid).Contains(p1.Aid))
                .Where("([p1].[Bid] > 0 OR [p1].[Did] > 0 OR [p1].[Eid] > 0 OR [p1].[Pid] > 0)")
                .WhereIF(par.Cid != -1, (p, p1) => p1.Cid == par.Cid)
                .WhereIF(!par.IdBtype.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdBtype, "p1.Bid", BaseInfoType.业务伙伴, true, 0))
                .WhereIF(!par.IdDepartment.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdDepartment, "p1.Did", BaseInfoType.部门, true, 0))
                .WhereIF(!par.IdEmployee.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdEmployee, "p1.Eid", BaseInfoType.员工, true, 0))
                .WhereIF(!par.IdPtype.IsNullOrEmpty(), SqlFunExtension.PermissionFiltering(par.IdPtype, "p1.Pid", BaseInfoType.Ptype, true, 0))
                .Select((p, p1) => new SubsidiaryLedgerListAtype { Aid = p1.Aid, Bid = p1.Bid, Did = p1.Did, Eid = p1.Eid, Pid = p1.Pid })
                .ToList();

            // Opening-item and voucher combinations are merged and reduced to distinct Aid, Bid,
            // Did, Eid and Pid keys. The opening query has no date limit, while the voucher query
            // only takes dates up to BillDateEnd.
            var data = qureyInit.Union(qureyBill).GroupBy(p => new { p.Aid, p.Bid, p.Did, p.Eid, p.Pid }).Select(p => new SubsidiaryLedgerListAtype()
            {
                Aid = p.Key.Aid,
                Bid = p.Key.Bid,
                Did = p.Key.Did,
                Eid = p.Key.Eid,
                Pid = p.Key.Pid
            }).ToList();
            //全部级别帐显示

            if (data.Count() == 0)
            {
                // With no auxiliary combinations, the plain account list is returned.
                return originalAccountList;
            }
            // Joining on Aid copies the account's display name onto each combination.
            data = data.Join(originalAccountList, p => p.Aid, p1 => p1.Aid, (p, p1) => new SubsidiaryLedgerListAtype()
            {
                Aid = p.Aid,
                FullName = p1.FullName,
                Bid = p.Bid,
                Did = p.Did,
                Eid = p.Eid,
                Pid = p.Pid,
            }).ToList();

            data.SetFullName(s => s.Bid, s => s.Bfullname, BasType.Btype);
            data.SetFullName(s => s.Did, s => s.Dfullname, BasType.Dtype);
            data.SetFullName(s => s.Eid, s => s.Efullname, BasType.Etype);
            data.SetFullName(s => s.Pid, s => s.Pfullname, BasType.Ptype);
            string Separator = "";
            // Each non-empty auxiliary name is appended with an underscore. Value encodes all five
            // ids so that Print can rebuild them.
            data.ForEach(p =>
            {
                p.FullName = $"{p.FullName}" +
                $"{(p.Bfullname.IsNullOrEmpty() ? Separator : "_" + p.Bfullname)}" +
                $"{(p.Dfullname.IsNullOrEmpty() ? Separator : "_" + p.Dfullname)}" +
                $"{(p.Efullname.IsNullOrEmpty() ? Separator : "_" + p.Efullname)}" +
                $"{(p.Pfullname.IsNullOrEmpty() ? Separator : "_" + p.Pfullname)}";
                p.Value = $"{p.Aid}_{p.Bid}_{p.Did}_{p.Eid}_{p.Pid}";
            });
            // Plain accounts and combinations are returned together, sorted by display name.
            return originalAccountList.Union(data).OrderBy(p => p.FullName).ToList();
        }

        #endregion 辅助获取科目列表

        #region  打印信息


        /// <summary>
        /// Builds one print object from several account entries. For each entry it sets the account
        /// and auxiliary ids on par and runs GetPageList. It keeps the result only if it holds more
        /// than one row, or a single row with a nonzero Total or TotalY.
        /// </summary>
        public PrintResultDto Print(SubsidiaryLedgerListQueryParams par, SubsidiaryLedgerListAtypeDto[] atypeArray)
        {
            List<SubsidiaryLedgerAtypeDto> forNoSubmitBatch = new List<SubsidiaryLedgerAtypeDto>();
            List<SubsidiaryLedgerListDto> dataList = new List<SubsidiaryLedgerListDto>();
            foreach (var item in atypeArray)
            {
                // The auxiliary ids are cleared each time, so an entry without them does not
                // inherit the previous entry's values.
                par.Bid = 0;
                par.Did = 0;
                par.Eid = 0;
                par.Pid = 0;
                // A composite Id is split at underscores, and all four auxiliary ids are set only
                // when exactly five parts exist. int.Parse throws on a non-numeric part.
                if (par.IsGroupBySupplementary && item.Id.Contains("_"))
                {
                    string[] sids = item.Id.Split('_');
                    par.Aid = int.Parse(sids[0]);
                    if (sids.Length == 5)
                    {
                        par.Bid = int.Parse(sids[1]);
                        par.Did = int.Parse(sids[2]);
                        par.Eid = int.Parse(sids[3]);
                        par.Pid = int.Parse(sids[4]);
                    }
                }
                else
                {
                    par.Aid = int.Parse(item.Id);
                }

                var list = GetPageList(par);
                if (list.Count > 1 || (list.Count == 1 && (list[0].Total != 0 || list[0].TotalY != 0)))
                {
                    forNoSubmitBatch.Add(new SubsidiaryLedgerAtypeDto()
                    {
                        Id = item.Id,
                        FullName = item.FullName
                    });
                    // Each kept row is tagged with its entry's Id, the key PrintTools.CreateObject
                    // uses to attach detail rows to the entry list.
                    list.ForEach(x =>
                    {
                        x.BacthPrintId = item.Id;
                    });
                    dataList.InsertRange(dataList.Count, list);
                }
            }
            // Multi-column output also gets currency names.
            if (par.BookFormats == BookFormat.多栏式)
            {
                dataList.SetFullName(p => p.Cid, p => p.Cidfullname, BasType.Currency);
            }

            return PrintTools.CreateObject<SubsidiaryLedgerAtypeDto, SubsidiaryLedgerListDto, string, string>(
                 forNoSubmitBatch,
                 dataList,
                 t => t.Id,
                 t => t.BacthPrintId,
                 "明细分类账");
        }

        #endregion  打印信息
    }
}
