/*
 * Builds general-ledger report rows for one book: an opening row, a monthly total row and a
 * year-to-date row for each currency and account in the selected range. GetPageList stores the
 * query parameters and loads the accounts, the periods and the opening year into instance fields
 * that every later step reads, so it must run first and each instance holds per-request state.
 * DataProcessing merges opening figures with monthly voucher sums laid over an empty cid × account
 * × period grid. Those opening figures are initial balances plus vouchers dated before the range.
 * It rolls balances forward month by month, carries each year's closing into the next year and
 * totals leaf accounts into their parents by TypeId prefix. It then filters rows by the display
 * options and sets the shown balance direction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.Init;
using Models;
using SqlSugar;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 综合账
    /// </summary>
    public class GeneralLedgerService : IGeneralLedgerService
    {
        /// <summary>
        /// Set by GetPageList and read by every query builder below; GetSingleAccountList reads
        /// this field rather than a parameter, so it must be assigned first.
        /// </summary>
        private GeneralLedgerQueryParams par; //查询参数
        /// <summary>
        /// True only when Cid is -1 and the currency book format is chosen; then rows are built for
        /// each cached currency instead of a single cid.
        /// </summary>
        private Boolean isMulticurrency;       //判定是否为多币种，若是则添加cid字段
        private List<Ac_Bas_Currency_Dto> currencyList; //币种列表
        /// <summary>
        /// Filled by GetAccountList or GetSingleAccountList; it drives the skeleton rows and the
        /// account filter of every query.
        /// </summary>
        private List<Ac_Bas_Account_Dto> atypeList;     //科目列表
        /// <summary>
        /// Comma-separated account ids placed into the IN (...) clauses of the voucher and
        /// initial-balance queries; rebuilt each time the account list is loaded.
        /// </summary>
        private string allAtypeId;      //所有科目
        /// <summary>
        /// Ordered by year then month; DataProcessing relies on that order to detect year changes
        /// while walking month rows.
        /// </summary>
        private List<Ac_Bas_Period_Dto> periodList;     //期间列表
        /// <summary>
        /// Written as a side effect of GetEmptyMonthList, so GetBillData must run before
        /// DataProcessing copies it.
        /// </summary>
        private List<GeneralLedgerListDto> emptyYearList;//年累计列表
        /// <summary>
        /// Year of the period the book starts using, or 0 when none is found; initial year-to-date
        /// movements join cumulative rows only in this year.
        /// </summary>
        private int openYear;       //账套启用年份

        #region 获取科目列表

        /// <summary>
        /// 包含末级和非末级科目
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<Ac_Bas_Account_Dto> GetAccountList(GeneralLedgerQueryParams par)
        {
            // Sid is formatted into the SQL text while the code bounds are passed as parameters;
            // accounts with an empty UserCode are excluded.
            var usercodeWhere = string.Format(" Sid = {0} AND UserCode !=''  ", par.Sid);
            var userCodeEnd = par.UserCodeEnd;

            if (!par.UserCodeStart.IsNullOrEmpty())
            {
                usercodeWhere += " AND UserCode >=@UserCodeStart ";
            }

            if (!par.UserCodeEnd.IsNullOrEmpty())
            {
                // Both tests are false here only when a start code is also given. Then the end
                // value is replaced by EndAddOne() and compared with a strict less-than. With only
                // an end code, the bound is inclusive.
                if (par.UserCodeStart.IsNullOrEmpty().Equals(par.UserCodeEnd.IsNullOrEmpty()))
                {
                    usercodeWhere += " AND UserCode <@UserCodeEnd ";
                    userCodeEnd = par.UserCodeEnd.EndAddOne();
                }
                else
                {
                    usercodeWhere += " AND UserCode <=@UserCodeEnd ";
                }
            }

            // Rows come back sorted by UserCode.
            var sql = string.Format(@" SELECT id,FullName,TypeId,UserCode,SonNum ,Leveal,Direction  FROM dbo.Ac_Bas_Account  WHERE {0}   ORDER BY UserCode", usercodeWhere);
            // The end parameter may be the adjusted value from above rather than par.UserCodeEnd.
            atypeList = DbManger.SqlQueryable<Ac_Bas_Account_Dto>(sql).AddParameters(new { UserCodeStart = par.UserCodeStart, UserCodeEnd = userCodeEnd }).ToList();
            allAtypeId = string.Join(",", atypeList.Select(s => s.Id).ToArray());
            return atypeList;
        }

        /// <summary>
        /// 查询单个科目
        /// 包含末级及末级的下级
        /// </summary>
        /// <returns></returns>
        public List<Ac_Bas_Account_Dto> GetSingleAccountList()
        {
            // Returns the account with exactly the requested code plus every leaf account (SonNum
            // = 0) whose code starts with it. UNION drops the duplicate when the requested account
            // is itself a leaf. ORDER BY UserCode puts the requested account first, because its
            // code is a prefix of the rest.
            var sql = string.Format(@"SELECT id,FullName,TypeId,UserCode,SonNum ,Leveal,Direction  FROM dbo.Ac_Bas_Account WHERE Sid = {0} AND UserCode=@UserCode 
                UNION
                SELECT id,FullName,TypeId,UserCode,SonNum ,Leveal,Direction  FROM dbo.Ac_Bas_Account WHERE Sid = {0} AND UserCode LIKE @UserCode + '%' AND SonNum = 0 ORDER BY UserCode ",
                par.Sid);

            atypeList = DbManger.Ado.SqlQuery<Ac_Bas_Account_Dto>(sql, new { UserCode = par.SingleAtypeUserCode }).ToList();
            allAtypeId = string.Join(",", atypeList.Select(s => s.Id).ToArray());
            return atypeList;
        }

        #endregion

        /// <summary>
        /// 获取分页列表
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns>列表</returns>
        public List<GeneralLedgerListDto> GetPageList(GeneralLedgerQueryParams par)
        {
            // Stored for the private steps, which all read the field instead of taking parameters.
            this.par = par;
            //是否多币种
            isMulticurrency = par.Cid == -1 && par.BookFormats == Model.Enum.Report.BookFormat.CurrencyTotal;
            //查询币种
            currencyList = CacheCurrency.Data;

            //判定科目显示方式
            //多科目查询
            if (par.AccountDisplayMode == 1)
            {
                GetAccountList(this.par);
            }
            else
            {
                GetSingleAccountList();
            }

            // Returns an empty report when no loaded account lies in the level range (and, with
            // DisplayEndLevelAccount, is a leaf); with the flag off, SonNum == SonNum makes the
            // leaf test pass for every account.
            if (atypeList.Where(main => (main.Leveal >= par.ATypeGradeStart && main.Leveal <= par.ATypeGradeEnd) && main.SonNum == (par.DisplayEndLevelAccount ? 0 : main.SonNum)).Count() == 0)
                return new List<GeneralLedgerListDto>();

            //账套启用年份
            openYear = PeriodService.GetStartUsingPeroidInfo(par.Sid)?.FYear ?? 0;

            // Must precede DataProcessing, whose grid of month rows is built from periodList.
            GetPeriodList();

            return DataProcessing();
        }

        /// <summary>
        /// 数据处理
        /// </summary> 
        private List<GeneralLedgerListDto> DataProcessing()
        {
            // Opening rows, DateType 1, one per cid and account.
            List<GeneralLedgerListDto> left = GetInitData();

            // Month rows, DateType 2, one per cid, account and period in period order; this call
            // also fills emptyYearList.
            List<GeneralLedgerListDto> right = GetBillData();

            // Year-to-date rows, DateType 3; each shares its Id with the month row it was copied
            // from, which is how the loops below pair them.
            List<GeneralLedgerListDto> yearList = emptyYearList.MappingList<GeneralLedgerListDto>();

            #region 处理年累计、期初余额问题

            // Leaf accounts: each balance is rolled forward month by month from its opening row.
            foreach (var itemIniOld in left.Where(s => s.SonNum == 0))
            {
                GeneralLedgerListDto itemIni = null;
                GeneralLedgerListDto itemChild = null;

                // Month rows of this account arrive in period order, so each year forms one
                // ascending run.
                List<GeneralLedgerListDto> tempRight = right.Where(s => s.Cid == itemIniOld.Cid && s.Aid == itemIniOld.Aid).ToList();

                // There is one month row per period, so this list has an entry whenever periodList
                // does.
                int initYear = tempRight.Min(s => s.FYear);

                long lastId = 0;
                foreach (var month in tempRight)
                {
                    // In the first year itemChild is still null and the opening row supplies the
                    // starting balance; after a year change itemChild keeps the carried balance
                    // for the rest of that year.
                    if (initYear == month.FYear)
                    {
                        itemIni = itemChild ?? new GeneralLedgerListDto()
                        {
                            Total = itemIniOld.Total,
                            TotalY = itemIniOld.TotalY,
                            BalanceQty = itemIniOld.BalanceQty,
                            BorrowTotal = itemIniOld.BorrowTotal,
                            BorrowTotalY = itemIniOld.BorrowTotalY,
                            LoanTotal = itemIniOld.LoanTotal,
                            LoanTotalY = itemIniOld.LoanTotalY,
                            BorrowQty = itemIniOld.BorrowQty,
                            LoanQty = itemIniOld.LoanQty
                        };
                    }
                    else
                    {
                        // At a year change, the previous month's year-to-date row holds the prior
                        // year's closing balance, which opens the new year. Example: a December
                        // Total of 130 opens January at 130.
                        GeneralLedgerListDto itemIniTemp = yearList.First(s => s.Id == lastId);
                        itemChild = new GeneralLedgerListDto()
                        {
                            Total = itemIniTemp.Total,
                            TotalY = itemIniTemp.TotalY,
                            BalanceQty = itemIniTemp.BalanceQty,
                            BorrowTotal = itemIniTemp.BorrowTotal,
                            BorrowTotalY = itemIniTemp.BorrowTotalY,
                            LoanTotal = itemIniTemp.LoanTotal,
                            LoanTotalY = itemIniTemp.LoanTotalY,
                            BorrowQty = itemIniOld.BorrowQty,
                            LoanQty = itemIniOld.LoanQty
                        };
                        itemIni = itemChild;
                    }
                    initYear = month.FYear;

                    // All months of the same year up to and including this one, giving
                    // year-to-date sums.
                    var tempMonthRight = tempRight.Where(s => s.FYear == month.FYear && s.FMonth <= month.FMonth);
                    var monthLeft = yearList.First(s => s.Id == month.Id);

                    lastId = month.Id;

                    monthLeft.BorrowTotal = tempMonthRight.Sum(s => s.BorrowTotal);
                    monthLeft.BorrowTotalY = tempMonthRight.Sum(s => s.BorrowTotalY);
                    monthLeft.LoanTotal = tempMonthRight.Sum(s => s.LoanTotal);
                    monthLeft.LoanTotalY = tempMonthRight.Sum(s => s.LoanTotalY);
                    monthLeft.BorrowQty = tempMonthRight.Sum(s => s.BorrowQty);
                    monthLeft.LoanQty = tempMonthRight.Sum(s => s.LoanQty);

                    // Direction 1 adds LoanTotal minus BorrowTotal to the opening balance, any
                    // other value adds BorrowTotal minus LoanTotal. Example: opening 100,
                    // direction 0, year-to-date BorrowTotal 50 and LoanTotal 20 give 130.
                    monthLeft.Total = itemIni.Total + (monthLeft.AtypeDirection == 1 ? (monthLeft.LoanTotal - monthLeft.BorrowTotal) : (monthLeft.BorrowTotal - monthLeft.LoanTotal));
                    monthLeft.TotalY = itemIni.TotalY + (monthLeft.AtypeDirection == 1 ? (monthLeft.LoanTotalY - monthLeft.BorrowTotalY) : (monthLeft.BorrowTotalY - monthLeft.LoanTotalY));
                    monthLeft.BalanceQty = itemIni.BalanceQty + (monthLeft.AtypeDirection == 1 ? (monthLeft.LoanQty - monthLeft.BorrowQty) : (monthLeft.BorrowQty - monthLeft.LoanQty));
                    // Price is zero when the quantity balance is zero, so no division by zero
                    // occurs.
                    monthLeft.Price = monthLeft.BalanceQty != 0 ? monthLeft.Total / monthLeft.BalanceQty : 0;

                    //余额
                    month.Total = monthLeft.Total;
                    // The month row shows the balance at the end of its month, the same as its
                    // year-to-date row.
                    month.TotalY = monthLeft.TotalY;
                    month.BalanceQty = monthLeft.BalanceQty;
                    month.Price = monthLeft.Price;

                    //以前年初
                    monthLeft.BorrowTotal += month.FYear == openYear ? itemIni.BorrowTotal : 0;
                    // With the line above, these add the opening row's movements to the cumulative
                    // sums only in the opening year. They run after Total is computed, so the year
                    // totals show them while Total, which already holds them through the opening
                    // balance, does not count them twice.
                    monthLeft.BorrowTotalY += month.FYear == openYear ? itemIni.BorrowTotalY : 0;
                    monthLeft.LoanTotal += month.FYear == openYear ? itemIni.LoanTotal : 0;
                    monthLeft.LoanTotalY += month.FYear == openYear ? itemIni.LoanTotalY : 0;
                    monthLeft.BorrowQty += month.FYear == openYear ? itemIni.BorrowQty : 0;
                    monthLeft.LoanQty += month.FYear == openYear ? itemIni.LoanQty : 0;
                }
            }

            #endregion

            // Leaf opening rows are the sources; non-leaf opening rows are the parents rebuilt
            // from them.
            List<GeneralLedgerListDto> leftTemp = left.Where(s => s.SonNum == 0).ToList();
            List<GeneralLedgerListDto> leftSonTemp = left.Where(s => s.SonNum > 0).ToList();

            GeneralLedgerListDto accountIni = null;

            #region 总账数据增加多科目查询判断处理

            // Parent accounts: opening and monthly figures are rebuilt from leaf descendants only.
            // A multi-level parent therefore adds its leaves directly and no amount passes through
            // an intermediate parent twice.
            for (int n = 0; n < leftSonTemp.Count; n++)
            {
                var current = leftSonTemp[n];
                var typeId = current.TypeId;
                var len = typeId.Length;
                // Every opening row from GetInitData has DateType 1, so each parent's opening is
                // rebuilt here before its months are processed.
                if (current.DateType == 1)
                {
                    //全部下级科目的期初金额
                    foreach (var item in leftTemp.Where(i => i.Cid == current.Cid && i.TypeId.Length > len && i.TypeId.Substring(0, len) == typeId))
                    {
                        // A descendant is a leaf row of the same cid whose TypeId is longer and
                        // starts with the parent's TypeId; its amounts are negated when its
                        // direction differs from the parent's. Example: children of 100 (same
                        // direction) and 30 (opposite) give the parent 70.
                        current.Total += current.AtypeDirection == item.AtypeDirection ? item.Total : -item.Total;
                        current.TotalY += current.AtypeDirection == item.AtypeDirection ? item.TotalY : -item.TotalY;
                        current.BalanceQty += current.AtypeDirection == item.AtypeDirection ? item.BalanceQty : -item.BalanceQty;

                        current.BorrowTotal += current.AtypeDirection == item.AtypeDirection ? item.BorrowTotal : -item.BorrowTotal;
                        current.BorrowTotalY += current.AtypeDirection == item.AtypeDirection ? item.BorrowTotalY : -item.BorrowTotalY;
                        current.LoanTotal += current.AtypeDirection == item.AtypeDirection ? item.LoanTotal : -item.LoanTotal;
                        current.LoanTotalY += current.AtypeDirection == item.AtypeDirection ? item.LoanTotalY : -item.LoanTotalY;
                    }

                    current.Price = current.BalanceQty != 0 ? current.Total / current.BalanceQty : 0;

                    // A separate copy of the rebuilt parent opening, used as the starting balance
                    // of the parent's first year.
                    accountIni = ObjectMapper.Mapping<GeneralLedgerListDto>(current);

                }

                GeneralLedgerListDto itemChild = null;
                // The parent's own month rows, and every month row of its leaf descendants holding
                // the raw monthly sums from GetBillData.
                var tempLeftOld = right.Where(i => i.Cid == current.Cid && i.Aid == current.Aid && i.DateType == 2).ToList();
                var allLeftBill = right.Where(i => i.Cid == current.Cid && i.DateType == 2 && i.SonNum == 0 && i.TypeId.Length > len && i.TypeId.Substring(0, len) == typeId).ToList();
                // As with leaf accounts, the earliest year starts the run of months.
                int initYear = tempLeftOld.Min(s => s.FYear);
                long lastId = 0L;

                for (int j = 0; j < tempLeftOld.Count; j++)
                {
                    // current now refers to the parent's month row; its TypeId is the parent's, so
                    // the prefix tests below still select the same descendants.
                    current = tempLeftOld[j];
                    typeId = current.TypeId;
                    len = typeId.Length;
                    // Same year handling as for leaf accounts: the opening copy starts the first
                    // year and the previous year-to-date row opens each later year.
                    if (initYear == current.FYear)
                    {
                        accountIni = itemChild ?? new GeneralLedgerListDto()
                        {
                            AtypeDirection = accountIni.AtypeDirection,
                            Total = accountIni.Total,
                            TotalY = accountIni.TotalY,
                            BalanceQty = accountIni.BalanceQty,
                            BorrowTotal = accountIni.BorrowTotal,
                            BorrowTotalY = accountIni.BorrowTotalY,
                            LoanTotal = accountIni.LoanTotal,
                            LoanTotalY = accountIni.LoanTotalY,
                            BorrowQty = accountIni.BorrowQty,
                            LoanQty = accountIni.LoanQty
                        };
                    }
                    else
                    {
                        GeneralLedgerListDto itemIniTemp = yearList.First(s => s.Id == lastId);
                        itemChild = new GeneralLedgerListDto()
                        {
                            AtypeDirection = accountIni.AtypeDirection,
                            Total = itemIniTemp.Total,
                            TotalY = itemIniTemp.TotalY,
                            BalanceQty = itemIniTemp.BalanceQty,
                            BorrowTotal = itemIniTemp.BorrowTotal,
                            BorrowTotalY = itemIniTemp.BorrowTotalY,
                            LoanTotal = itemIniTemp.LoanTotal,
                            LoanTotalY = itemIniTemp.LoanTotalY,
                            BorrowQty = itemIniTemp.BorrowQty,
                            LoanQty = itemIniTemp.LoanQty
                        };
                        accountIni = itemChild;
                    }
                    initYear = current.FYear;

                    lastId = current.Id;

                    // Descendant sums for exactly this month are added into the parent's month
                    // row.
                    var tempLeftBill = allLeftBill.Where(i => i.FYear == current.FYear && i.FMonth == current.FMonth && i.TypeId.Length > len && i.TypeId.Substring(0, len) == typeId).ToList();

                    foreach (var bill in tempLeftBill)
                    {
                        current.BorrowTotal += bill.BorrowTotal;
                        current.BorrowTotalY += bill.BorrowTotalY;
                        current.LoanTotal += bill.LoanTotal;
                        current.LoanTotalY += bill.LoanTotalY;
                        current.BorrowQty += bill.BorrowQty;
                        current.LoanQty += bill.LoanQty;
                    }

                    // The parent's year row receives descendant sums for every month of this year
                    // up to this one.
                    var itemIni = yearList.First(s => s.Id == current.Id);
                    var tempAllBillLast = allLeftBill.Where(i => i.FYear == current.FYear && i.FMonth <= current.FMonth && i.TypeId.Length > len && i.TypeId.Substring(0, len) == typeId).ToList();

                    foreach (var bill in tempAllBillLast)
                    {
                        itemIni.BorrowTotal += bill.BorrowTotal;
                        itemIni.BorrowTotalY += bill.BorrowTotalY;
                        itemIni.LoanTotal += bill.LoanTotal;
                        itemIni.LoanTotalY += bill.LoanTotalY;
                        itemIni.BorrowQty += bill.BorrowQty;
                        itemIni.LoanQty += bill.LoanQty;
                    }

                    // The balance uses the parent's direction: opening plus year-to-date net
                    // movement, the same rule as for leaf accounts.
                    itemIni.Total = accountIni.Total + (accountIni.AtypeDirection == 1 ? (itemIni.LoanTotal - itemIni.BorrowTotal) : (itemIni.BorrowTotal - itemIni.LoanTotal));
                    itemIni.TotalY = accountIni.TotalY + (accountIni.AtypeDirection == 1 ? (itemIni.LoanTotalY - itemIni.BorrowTotalY) : (itemIni.BorrowTotalY - itemIni.LoanTotalY));
                    itemIni.BalanceQty = accountIni.BalanceQty + (accountIni.AtypeDirection == 1 ? (itemIni.LoanQty - itemIni.BorrowQty) : (itemIni.BorrowQty - itemIni.LoanQty));
                    itemIni.Price = itemIni.BalanceQty != 0 ? itemIni.Total / itemIni.BalanceQty : 0;

                    // As for leaf accounts, opening-year initial movements join the cumulative
                    // sums after Total is computed.
                    itemIni.BorrowTotal += itemIni.FYear == openYear ? accountIni.BorrowTotal : 0;
                    itemIni.BorrowTotalY += itemIni.FYear == openYear ? accountIni.BorrowTotalY : 0;
                    itemIni.LoanTotal += itemIni.FYear == openYear ? accountIni.LoanTotal : 0;
                    itemIni.LoanTotalY += itemIni.FYear == openYear ? accountIni.LoanTotalY : 0;
                    itemIni.BorrowQty += itemIni.FYear == openYear ? accountIni.BorrowQty : 0;
                    itemIni.LoanQty += itemIni.FYear == openYear ? accountIni.LoanQty : 0;

                    //余额
                    current.Total = itemIni.Total;
                    current.TotalY = itemIni.TotalY;
                    current.BalanceQty = itemIni.BalanceQty;
                    current.Price = itemIni.Price;
                }

            }

            #endregion

            // Opening, month and year rows are combined and ordered by currency, account code,
            // year, month and SortId. SortId is 0 for opening, 1 for the month total and 2 for
            // year-to-date, so each month total comes just before its year-to-date row.
            var dataTemp = left.Union(right).Union(yearList).OrderBy(s => s.Cid).ThenBy(s => s.UserCode).ThenBy(s => s.FYear).ThenBy(s => s.FMonth).ThenBy(s => s.SortId).ToList();

            #region 判断多科目显示方式

            //查询单科目
            if (par.AccountDisplayMode == 2 && atypeList.Count > 0)
            {
                // Keeps only the first loaded account, which GetSingleAccountList sorts first as
                // the requested one; the rows of its leaf descendants are dropped.
                dataTemp = dataTemp.Where(s => s.Aid == atypeList[0].Id).ToList();
            }

            //查询多科目
            if (par.AccountDisplayMode == 1)
            {
                List<GeneralLedgerListDto> atypeListGrp = new List<GeneralLedgerListDto>();

                // Chosen from the two flags. With both off, an account is kept when Total,
                // BorrowTotal or LoanTotal is nonzero. With only ShowAccountsWithoutData on, it
                // needs nonzero movement. With only ShowAccountsWithTotalData on, a nonzero
                // balance or movement is enough. With both on, the filter stays null and only the
                // level filter applies.
                Func<GeneralLedgerListDto, bool> expression = null;

                //显示有期初，本期无发生额的科目&&发生额为0且期初为0的科目；这样会反选出只查显示期初筛选条件
                if (!par.ShowAccountsWithoutData && !par.ShowAccountsWithTotalData)
                {
                    expression = main => main.Total != 0 || main.BorrowTotal != 0 || main.LoanTotal != 0;
                }
                else
                {
                    //显示有发生额的科目（含本期无发生额的科目）
                    if (!par.ShowAccountsWithTotalData)
                    {
                        expression = main => main.BorrowTotal != 0 || main.LoanTotal != 0;
                    }
                    //显示有发生额和有期初但本期无发生额的科目
                    if (!par.ShowAccountsWithoutData)
                    {
                        expression = main => main.Total != 0 || main.BorrowTotal != 0 || main.LoanTotal != 0;
                    }
                }

                if (expression != null)
                {
                    // The test runs over every row of a currency/account pair, so a single nonzero
                    // month keeps all rows of that account.
                    foreach (var itemGrp in dataTemp.GroupBy(p => new { p.Cid, p.Aid }))
                    {
                        if (itemGrp.ToList().Where(expression).Count() > 0)
                        {
                            atypeListGrp.Add(new GeneralLedgerListDto() { Cid = itemGrp.Key.Cid, Aid = itemGrp.Key.Aid });
                        }
                    }
                    // The join keeps the rows of the matching pairs, then applies the same level
                    // and leaf rules as GetPageList.
                    dataTemp = dataTemp.Join(atypeListGrp, main => new { main.Cid, main.Aid }, a => new { a.Cid, a.Aid }, (main, a) => new { main, a })
                        .Where(a => a.main.Leveal >= par.ATypeGradeStart && a.main.Leveal <= par.ATypeGradeEnd && a.main.SonNum == (par.DisplayEndLevelAccount ? 0 : a.main.SonNum)).Select(a => a.main).ToList();
                }
                else
                {
                    //其他情况
                    dataTemp = dataTemp.Where(main => (main.Leveal >= par.ATypeGradeStart && main.Leveal <= par.ATypeGradeEnd) && main.SonNum == (par.DisplayEndLevelAccount ? 0 : main.SonNum)).ToList();
                }
            }

            #endregion


            // When this setting is true, the balance sign is kept as computed. When it is false, a
            // negative balance is shown as a positive amount on the opposite side.
            bool isSelect = CacheFinancialParameterSetting.Data.SameDirection;

            dataTemp.Fill(x =>
            {
                // The account code is shown only on opening rows.
                x.UserCode = x.DateType > 1 ? string.Empty : x.UserCode;
                // Opening rows needed their movements for the calculations above; on the report
                // they show only the balance.
                if (x.DateType == 1)
                {
                    x.BorrowTotal = 0;
                    x.BorrowTotalY = 0;
                    x.LoanTotal = 0;
                    x.LoanTotalY = 0;
                    x.BorrowQty = 0;
                    x.LoanQty = 0;
                }
                // AtypeDirection 1 maps to 1 and every other value to -1.
                x.Direction = x.AtypeDirection == 1 ? 1 : -1;

                if (isSelect)
                {
                    x.Direction = x.AtypeDirection == 1 ? 1 : -1;
                }
                else
                {
                    // Example: AtypeDirection 0 and Total -50 become Direction 1 and Total 50;
                    // TotalY and BalanceQty are negated rather than made absolute.
                    if (x.Total < 0)
                    {
                        x.Direction = x.AtypeDirection == 1 ? -1 : 1;
                        x.Total = Math.Abs(x.Total);
                        x.TotalY = -1 * x.TotalY;
                        x.BalanceQty = -1 * x.BalanceQty;
                    }
                }

                // A zero balance reports direction 0, overriding the choice above.
                x.Direction = x.Total == 0 ? 0 : x.Direction;
            });
            return dataTemp;
        }

        /// <summary>
        /// 期初数据处理
        /// 综合账SQL 获取余额+发生额
        /// </summary>
        /// <returns></returns>
        private List<GeneralLedgerListDto> GetInitData()
        {
            #region 期初

            // Initial-balance figures and sums of vouchers dated before the range, both keyed by
            // cid and account.
            List<FinanceInitDto> financeInitData = GetFinanceInit();
            List<BillInitDto> billInitData = GetBillInit();

            #region 整理期初余额表格数据

            List<GeneralLedgerListDto> inidataTemp = new List<GeneralLedgerListDto>();

            // One cid per cached currency for multi-currency books, otherwise the requested cid
            // with -1 mapped to 0; GetEmptyMonthList uses the same list so opening and month rows
            // line up.
            foreach (var cid in isMulticurrency ? currencyList.Select(p => p.cid).ToArray() : new int[] { par.Cid == -1 ? 0 : par.Cid })
            {
                foreach (var atype in atypeList)
                {
                    GeneralLedgerListDto tempDto = new GeneralLedgerListDto();
                    // SortId 0 places opening rows first within an account.
                    tempDto.SortId = 0;
                    tempDto.Cid = cid;
                    tempDto.Aid = atype.Id;
                    tempDto.TypeId = atype.TypeId;
                    tempDto.Leveal = atype.Leveal;
                    tempDto.SonNum = atype.SonNum;
                    tempDto.UserCode = atype.UserCode;
                    tempDto.FullName = atype.FullName;
                    tempDto.Comment = "期初";
                    tempDto.AtypeDirection = Convert.ToInt32(atype.Direction);


                    inidataTemp.Add(tempDto);
                }
            }

            #endregion

            // Left joins keep every skeleton row; a missing initial balance or voucher sum
            // contributes no amounts.
            return (from main in inidataTemp
                    join finance in financeInitData on new { main.Cid, main.Aid } equals new { finance.Cid, finance.Aid }
                    into MainFinance
                    from finance in MainFinance.DefaultIfEmpty()
                    join bill in billInitData on new { main.Cid, main.Aid } equals new { bill.Cid, bill.Aid } into MainBill
                    from bill in MainBill.DefaultIfEmpty()
                    select new GeneralLedgerListDto
                    {
                        // BorrowTotal and LoanTotal add initial year-to-date movements to
                        // pre-range voucher movements. The initial quantity goes to BorrowQty for
                        // direction 0 and to LoanQty for direction 1.
                        SortId = main.SortId,
                        Cid = main.Cid,
                        Aid = main.Aid,
                        TypeId = main.TypeId,
                        Leveal = main.Leveal,
                        SonNum = main.SonNum,
                        UserCode = main.UserCode,
                        FullName = main.FullName,
                        Comment = main.Comment,
                        AtypeDirection = Convert.ToInt32(main.AtypeDirection),
                        DateType = 1,
                        Total = IniCalculation(finance, bill, "Total"),
                        TotalY = IniCalculation(finance, bill, "TotalY"),

                        BorrowTotal = (finance == null ? 0 : finance.YearBorrow) + (bill == null ? 0 : bill.BorrowTotal),
                        BorrowTotalY = (finance == null ? 0 : finance.YearBorrowY) + (bill == null ? 0 : bill.BorrowTotalY),
                        BorrowQty = (main.AtypeDirection == 0 ? (finance == null ? 0 : finance.IniQty) : 0) + (bill == null ? 0 : bill.BorrowQty),
                        LoanTotal = (finance == null ? 0 : finance.YearLoan) + (bill == null ? 0 : bill.LoanTotal),
                        LoanTotalY = (finance == null ? 0 : finance.YearLoanY) + (bill == null ? 0 : bill.LoanTotalY),
                        LoanQty = (main.AtypeDirection == 1 ? (finance == null ? 0 : finance.IniQty) : 0) + (bill == null ? 0 : bill.LoanQty),
                        BalanceQty = IniCalculation(finance, bill, "BalanceQty"),
                        Price = IniCalculation(finance, bill, "Price")
                    }).ToList();

            #endregion
        }

        /// <summary>
        /// 初始化计算
        /// </summary>
        /// <param name="finance"></param>
        /// <param name="bill"></param>
        /// <param name="propertyName"></param>
        /// <param name="atypeDirection">科目方向</param>
        /// <returns></returns>
        private decimal IniCalculation(FinanceInitDto finance, BillInitDto bill, string propertyName, bool atypeDirection = false)
        {
            // A missing record becomes a new empty DTO, so each formula reads its fields without
            // null checks.
            finance = finance ?? new FinanceInitDto();
            bill = bill ?? new BillInitDto();

            decimal temp = 0;

            // The figure is selected by property name; any other name returns 0.
            if (propertyName == "Total")
            {
                // Balance is the initial year total, plus the initial net movement by
                // finance.Direction (true: YearLoan minus YearBorrow), plus the pre-range voucher
                // net total. Example: 1000, false, YearBorrow 300, YearLoan 100 and bill.Total 50
                // give 1250.
                temp = finance.YearTotal + (finance.Direction ? (finance.YearLoan - finance.YearBorrow) : (finance.YearBorrow - finance.YearLoan)) + bill.Total;
            }
            else if (propertyName == "TotalY")
            {
                temp = finance.YearTotalY + (finance.Direction ? (finance.YearLoanY - finance.YearBorrowY) : (finance.YearBorrowY - finance.YearLoanY)) + bill.TotalY;
            }
            else if (propertyName == "BalanceQty")
            {
                // Initial quantity plus the signed pre-range voucher quantity.
                temp = finance.IniQty + bill.Qty;
            }
            else if (propertyName == "Price")
            {
                decimal total = finance.YearTotal + (finance.Direction ? (finance.YearLoan - finance.YearBorrow) : (finance.YearBorrow - finance.YearLoan)) + bill.Total;
                decimal qty = finance.IniQty + bill.Qty;
                // Price is the balance above divided by the quantity, or 0 when the quantity is 0.
                temp = qty != 0 ? total / qty : 0;
            }

            return temp;
        }

        /// <summary>
        /// 获取业务数据原始数据，未计算年累计
        /// </summary>
        /// <returns></returns>
        private List<GeneralLedgerListDto> GetBillRawData()
        {
            #region SQL条件拼接

            // The filter takes vouchers dated within the range inclusive, with RedState 0 and in
            // state 3 (or 0 and 3 when unbooked vouchers are included), on loaded accounts only.
            var selectGroupBy = string.Empty;
            var billWhere = string.Empty;
            var groupBy = string.Empty;


            //凭证基础数据查询where条件
            billWhere += string.Format("  a.Sid = {0}  AND a.BillDate BETWEEN '{1}'AND  '{2}' AND {3} AND a.RedState = 0  AND b.Aid IN ({4}) ",
                par.Sid,
                par.BillDateStart.Format("yyyy-MM-dd"),
                par.BillDateEnd.Format("yyyy-MM-dd"), //帐簿期间结束日期
                (par.IncludeUnbookkeptVouchers) ? "a.BillState in (0,3) " : " a.BillState  = 3 ",// 已审核，与已记账   、是否包含未记账凭证
                allAtypeId
                );



            if (par.Cid != -1)
            {
                // A cid above 1 is matched exactly; 0 or 1 both select lines stored with cid 0 or
                // 1.
                billWhere += par.Cid > 1 ? " AND b.Cid = " + par.Cid : " AND b.Cid In (0,1) ";
            }


            //多币种 需要 添加 cid 字段，以供数据与统计数据关联
            if (isMulticurrency || par.Cid != -1)
            {
                // The cid column is grouped on only when results must be told apart by currency;
                // otherwise every currency of an account merges into one row.
                selectGroupBy = " ,t.cid ";
                groupBy = " ,t.cid ";
            }


            // One summary row per account, direction, optional cid, year and month.
            selectGroupBy = @" t.Aid ,t.Direction " + selectGroupBy +
                @" ,t.FYear,t.FMonth ,
            SUM(t.BorrowTotal) AS BorrowTotal,
            SUM(t.LoanTotal) AS LoanTotal ";

            // A line's Qty counts as BorrowQty when its BorrowTotal is nonzero and as LoanQty when
            // its LoanTotal is nonzero.
            if (par.BookFormats == Model.Enum.Report.BookFormat.QtyTotal) // 数量金额账簿
            {
                selectGroupBy += @" , SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE 0 END) BorrowQty,
                                    SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE 0 END) LoanQty ";
            }
            else if (par.BookFormats == Model.Enum.Report.BookFormat.CurrencyTotal) //外币金额账簿
            {
                // Foreign amounts (Total) are split the same way; TotalY nets them by account
                // direction, subtracting lines on the other side.
                selectGroupBy += @" , SUM( CASE WHEN t.BorrowTotal !=0 THEN t.Total ELSE 0 END ) AS BorrowTotalY,
            SUM( CASE WHEN t.LoanTotal !=0 THEN t.Total ELSE 0 END ) AS LoanTotalY 
            ,CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Total ELSE - t.Total END   )
                                    ELSE SUM(CASE WHEN t.LoanTotal != 0 THEN t.Total ELSE - t.Total END   ) END AS  TotalY ";
            }


            #endregion

            // Each voucher line falls in the period whose date range contains its BillDate. Cid 0
            // or 1 is rewritten to 0 when par.Cid is 0, else 1, so it matches the skeleton rows.
            // Example: with par.Cid 0, a line stored with cid 1 reports under cid 0.
            string sql = string.Format(@"SELECT {0}
                        FROM (
	                        SELECT 
		                        CASE WHEN b.Cid IN (0,1) THEN {3} ELSE b.Cid END AS Cid ,
		                        b.Aid,
		                        c.FYear,c.FMonth,
		                        b.Total , b.BorrowTotal ,b.LoanTotal ,b.Qty,
		                        d.Direction
	                        FROM dbo.Ac_Bill_Voucher_Index a 
	                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                        JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
	                        JOIN dbo.Ac_Bas_Account d ON b.Aid = d.Id
	                        WHERE {1}
                         ) t
                        GROUP BY 
                        t.Aid ,t.Direction {2} , t.FYear,t.FMonth ", selectGroupBy, billWhere, groupBy, par.Cid == 0 ? 0 : 1);

            return DbManger.SqlQueryable<GeneralLedgerListDto>(sql).ToList();
        }

        /// <summary>
        /// 获取Bill综合账数据
        /// </summary>
        /// <returns>Bill综合账数据</returns>
        private List<GeneralLedgerListDto> GetBillData()
        {
            List<GeneralLedgerListDto> billList = GetBillRawData();

            // SelectMany with DefaultIfEmpty acts as a left join: each skeleton month row is kept,
            // with zero amounts when no voucher sum matches its cid, account, year and month.
            // Balances are filled later by DataProcessing.
            return GetEmptyMonthList().SelectMany(main => billList.Where(c => c.Cid == main.Cid && c.Aid == main.Aid && c.FYear == main.FYear && c.FMonth == main.FMonth).DefaultIfEmpty(), (main, bill) =>
            {
                // Id comes from the skeleton row, so each year row can still be found by it.
                return new GeneralLedgerListDto
                {
                    Id = main.Id,
                    SortId = main.SortId,
                    Cid = main.Cid,
                    Aid = main.Aid,
                    UserCode = main.UserCode,
                    TypeId = main.TypeId,
                    Leveal = main.Leveal,
                    SonNum = main.SonNum,
                    FYear = main.FYear,
                    FMonth = main.FMonth,
                    PeriodStr = main.PeriodStr,
                    Comment = main.Comment,
                    AtypeDirection = main.AtypeDirection,
                    DateType = 2,
                    BorrowQty = bill?.BorrowQty ?? 0,
                    LoanQty = bill?.LoanQty ?? 0,
                    BorrowTotal = bill?.BorrowTotal ?? 0,
                    LoanTotal = bill?.LoanTotal ?? 0,
                    BorrowTotalY = bill?.BorrowTotalY ?? 0,
                    LoanTotalY = bill?.LoanTotalY ?? 0,
                };
            }).ToList();
        }

        /// <summary>
        /// 获取科目、外币币种、空白月列表
        /// 可用于本月合计、年累计计算
        /// </summary>
        /// <returns></returns>
        private List<GeneralLedgerListDto> GetEmptyMonthList()
        {
            var datas = new List<GeneralLedgerListDto>();

            // Same cid list as GetInitData, so month rows line up with the opening rows.
            foreach (var cid in isMulticurrency ? currencyList.Select(p => p.cid).ToArray() : new int[] { par.Cid == -1 ? 0 : par.Cid })
            {
                foreach (var atype in atypeList)
                {
                    foreach (var p in periodList)
                    {
                        // sortId restarts at -1 for each row, so += 2 yields SortId 1 on every
                        // month row; year rows then get 2.
                        var sortId = -1;
                        // The Id from IdTools.NextId() is copied into the matching year row and
                        // serves as the pairing key.
                        var tempDto = new GeneralLedgerListDto
                        {
                            Id = IdTools.NextId(),
                            SortId = sortId += 2,
                            Cid = cid,
                            Aid = atype.Id,
                            UserCode = atype.UserCode,
                            TypeId = atype.TypeId,
                            SonNum = atype.SonNum,
                            Leveal = atype.Leveal,
                            FYear = (int)p.FYear,
                            FMonth = (int)p.FMonth,
                            PeriodStr = string.Format("{0}年{1}月", p.FYear, p.FMonth),
                            AtypeDirection = Convert.ToInt32(atype.Direction),
                            DateType = 2,
                            Comment = "本月合计",
                        };

                        datas.Add(tempDto);
                    }
                }
            }

            // Year rows are mapped copies of the month rows (same Id, cid, account and period)
            // marked DateType 3 with SortId 2 and an empty period label; they are stored in the
            // field, not returned.
            emptyYearList = datas.MappingList<GeneralLedgerListDto>().Fill<GeneralLedgerListDto>(x =>
            {
                x.DateType = 3;
                x.SortId = x.SortId + 1;
                x.PeriodStr = string.Empty;
                x.Comment = "本年累计";
            }).ToList();

            return datas;
        }

        /// <summary>
        /// 获取区间开始、结束期间年月列表
        /// </summary>
        /// <returns></returns>
        public List<Ac_Bas_Period_Dto> GetPeriodList()
        {
            // Selects periods that overlap the range, ending on or after its start and beginning
            // on or before its end; a range starting mid-month still includes that month.
            string sql = string.Format(@" SELECT FYear ,FMonth FROM dbo.Ac_Bas_Period WHERE
                            FEndData >= '{0}' AND FbeginData <= '{1}'
                            ORDER BY FYear ,FMonth ", par.BillDateStart.Format("yyyy-MM-dd"), par.BillDateEnd.Format("yyyy-MM-dd"));
            periodList = DbManger.SqlQueryable<Ac_Bas_Period_Dto>(sql).ToList();
            return periodList;
        }

        #region 数据处理

        /// <summary>
        /// 获取余额Finance
        /// </summary>
        /// <returns></returns>
        private List<FinanceInitDto> GetFinanceInit()
        {
            #region SQL拼接

            string sql = string.Empty;
            var selectGroupBy = string.Empty;
            var financeWhere = string.Empty;

            var groupBy2 = string.Empty;

            // The cid filter and cid grouping apply only when a specific cid is requested;
            // otherwise all currencies of an account are summed together, except in the currency
            // format, which always groups by cid.
            financeWhere = string.Format(" a.Sid = {0} AND a.Aid IN ({1})", par.Sid, allAtypeId) + (par.Cid != -1 ? string.Format(" AND a.Cid = {0} ", par.Cid) : string.Empty);

            if (par.Cid != -1)
            {
                selectGroupBy += " ,a.Cid  ";
                groupBy2 += " , a.Cid";
            }

            // The query depends on BookFormats; each variant sums the initial year total and
            // year-to-date movements per account.
            if (par.BookFormats == Model.Enum.Report.BookFormat.Total) // 金额账簿
            {

                sql = string.Format(@"
                SELECT  
	                a.Aid, d.Direction {0}
	                ,SUM( a.YearTotal)YearTotal, SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan
                FROM dbo.Ac_Bas_Finance_Init a 
                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                WHERE {1}
                GROUP BY a.Aid ,d.Direction  {2} ", selectGroupBy, financeWhere, groupBy2);
            }
            else if (par.BookFormats == Model.Enum.Report.BookFormat.QtyTotal) // 数量金额账簿
            {
                // Joining the quantity items repeats a header's amounts once per item, so
                // ROW_NUMBER keeps the amounts of only one row per account and cid while IniQty is
                // summed over every item. Example: one header with YearTotal 500 and three items
                // adds 500, not 1500.
                sql = string.Format(@"
                SELECT 
	                a.Aid, d.Direction {0}
	                , SUM( CASE WHEN a.rn = 1 THEN  a.YearTotal ELSE 0 END )YearTotal, 
	                SUM( CASE WHEN a.rn = 1 THEN  a.YearBorrow ELSE 0 END )YearBorrow, 
	                SUM( CASE WHEN a.rn = 1 THEN  a.YearLoan ELSE 0 END )YearLoan  ,
	                SUM(a.IniQty )IniQty
                 FROM (
		                SELECT 
			                ROW_NUMBER()OVER( PARTITION BY a.Aid,a.Cid  ORDER BY GETDATE()) AS rn,
			                a.Aid,a.Cid,a.YearTotal,a.YearBorrow,a.YearLoan ,
			                ISNULL(b.IniQty,0)IniQty
		                FROM dbo.Ac_Bas_Finance_Init a
		                LEFT JOIN dbo.Ac_Bas_Finance_Init_Item b ON a.Id = b.Mid
		                WHERE  {1}
                ) a JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                GROUP BY a.Aid,d.Direction   {2} ", selectGroupBy, financeWhere, groupBy2);
            }
            else if (par.BookFormats == Model.Enum.Report.BookFormat.CurrencyTotal) //外币金额账簿               
            {

                // Always groups by cid and adds the foreign-currency (Y) columns.
                sql = string.Format(@"
                SELECT  
	                a.Aid,d.Direction ,a.Cid ,
	                SUM( a.YearTotal)YearTotal, SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan ,
	                SUM( a.YearTotalY)YearTotalY, SUM(a.YearBorrowY )YearBorrowY, SUM(a.YearLoanY )YearLoanY 
                FROM dbo.Ac_Bas_Finance_Init a 
                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                WHERE {0}
                GROUP BY a.Aid,d.Direction,a.Cid ", financeWhere);
            }

            #endregion

            return DbManger.SqlQueryable<FinanceInitDto>(sql).ToList();
        }

        /// <summary>
        /// 获取业务数据总和 Bill
        /// </summary>
        /// <returns></returns>
        private List<BillInitDto> GetBillInit()
        {
            #region SQL动态拼接

            // Same filters as GetBillRawData except the date: only vouchers dated before the start
            // of the range, whose sums belong to the opening balance.
            var selectGroupBy = string.Empty;
            var billWhere = string.Empty;
            var groupBy = string.Empty;


            //凭证基础数据查询where条件
            billWhere = string.Format("  a.Sid = {0} AND a.BillDate < '{1}' AND {2} AND a.RedState = 0  AND b.Aid IN ({3}) ",
                par.Sid,
                par.BillDateStart.Format("yyyy-MM-dd"), //帐簿期间开始日期
                (par.IncludeUnbookkeptVouchers) ? "a.BillState in (0,3) " : " a.BillState  = 3 ", // 已审核，与已记账   、是否包含未记账凭证
                allAtypeId);



            if (par.Cid != -1)
            {
                billWhere += par.Cid > 1 ? " AND b.Cid = " + par.Cid : " AND b.Cid In (0,1) ";
            }


            //多币种 需要 添加 cid 字段，以供数据与统计数据关联
            if (isMulticurrency || par.Cid != -1)
            {
                selectGroupBy = " , t.cid ";
                groupBy = " , t.cid ";
            }


            if (par.BookFormats == Model.Enum.Report.BookFormat.QtyTotal) // 数量金额账簿
            {
                // Quantity is signed by account direction. Direction 0 adds lines with nonzero
                // BorrowTotal and subtracts the rest; otherwise lines with nonzero LoanTotal are
                // added.
                selectGroupBy += @" , CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE - t.Qty END   )
                     ELSE SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE - t.Qty END   ) END AS  Qty ";
            }
            else if (par.BookFormats == Model.Enum.Report.BookFormat.CurrencyTotal) //外币金额账簿
            {
                // The same signing applied to foreign amounts yields TotalY.
                selectGroupBy += @" ,  CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Total ELSE - t.Total END   )
	                ELSE  SUM(CASE WHEN t.LoanTotal != 0 THEN t.Total ELSE - t.Total END   ) END AS  TotalY ";
            }

            #endregion

            // No period grouping: one row per account, direction and optional cid. Total nets
            // BorrowTotal minus LoanTotal for direction 0, else LoanTotal minus BorrowTotal. The
            // cid rewrite matches GetBillRawData.
            return DbManger.SqlQueryable<BillInitDto>(string.Format(@"
                SELECT t.Aid , t.Direction {0}
                ,   SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE 0 END ) AS BorrowQty ,
	                SUM(t.BorrowTotal) AS BorrowTotal ,
	                SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Total ELSE 0 END ) AS BorrowTotalY ,
	                SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE 0 END ) AS LoanQty ,
	                SUM(t.LoanTotal) AS LoanTotal ,
	                SUM(CASE WHEN t.LoanTotal != 0 THEN t.Total ELSE 0 END ) AS LoanTotalY ,
CASE WHEN t.Direction = 0 THEN SUM( t.BorrowTotal - t.LoanTotal) ELSE  SUM( t.LoanTotal - t.BorrowTotal) END AS  Total
                FROM (
	                SELECT 
		                CASE WHEN b.Cid IN (0,1) THEN {3} ELSE b.Cid END AS Cid ,
		                b.Aid,
		                c.FYear,c.FMonth,
		                b.Total , b.BorrowTotal ,b.LoanTotal ,b.Qty,
		                d.Direction
	                FROM dbo.Ac_Bill_Voucher_Index a 
	                JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
	                JOIN dbo.Ac_Bas_Account d ON b.Aid = d.Id
	                WHERE {1}
                 ) t
                GROUP BY  t.Aid , t.Direction {2} ", selectGroupBy, billWhere, groupBy, par.Cid == 0 ? 0 : 1)).ToList();
        }


        #endregion

    }
}
