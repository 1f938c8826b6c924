/*
 * Builds an account balance table in which each account and currency gets an opening balance,
 * movements within the requested dates, movements from the fiscal year start to the end date, and
 * a closing balance, plus per-type subtotal rows and a grand total row per currency. GetPageList
 * stores the query parameters and loads the fiscal year, the account list and the comma-joined
 * leaf id string into fields. Every later SQL builder reads those fields, so these loading steps
 * must come first. DataProcessing then joins opening data from GetInitData with two GetBillData
 * windows, rolls leaf accounts up into their parents by TypeId prefix, normalises signs and
 * directions, builds the summaries and filters the rows. Each amount exists as Total, TotalY and
 * Qty, and BookFormats decides which of TotalY and Qty the SQL fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.Init;
using Models;
using SqlSugar;
using Ac.Business.Core.Bill;
using System.Linq.Expressions;
using Ac.Core.Extension;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 期初余额表（实现接口）
    /// </summary>
    public class AccountBalanceTableService : IAccountBalanceTableService
    {
        /// <summary>
        /// Per-query state: GetPageList and the helpers it calls set these fields on each query,
        /// and the SQL builders and DataProcessing read them instead of taking arguments.
        /// </summary>
        private AccountBalanceTableQueryParams par;

        //是否是多币种
        private bool isMulticurrency;

        //会计期参数
        private Ac_Bas_Period_Db period;

        // 币种列表
        private List<Ac_Bas_Currency_Dto> currencyList;

        //会计科目列表
        private List<Ac_Bas_Account_Dto> atypeList;

        //空的汇总粒度
        List<AccountBalanceTableListDto> emptySumList;

        //全部的科目id
        private string allAtypeId;

        //本年度查询标记
        private bool isSameYearQuery;

        /// <summary>
        /// Returns an empty list without building the table when no loaded account lies in the
        /// requested level range (with DisplayEndLevelAccount it must also be a leaf, SonNum 0).
        /// Otherwise it returns the full table from DataProcessing.
        /// </summary>
        public List<AccountBalanceTableListDto> GetPageList(AccountBalanceTableQueryParams par)
        {
            this.par = par;
            // Multicurrency mode, with one block of rows per cached currency, applies only when
            // all currencies (Cid -1) are requested in the 全部 format. Every other combination
            // produces rows for a single Cid.
            isMulticurrency = par.Cid == -1 && par.BookFormats == Ac.Model.Enum.Report.BookFormat.全部;
            currencyList = Ac.Core.Cache.CacheCurrency.Data;
            // Sets period to a fiscal year whose span covers both query dates. The code treats
            // period as null when no such year exists, and GetBillData and the final year-column
            // zeroing depend on that.
            GetPeriodDate();
            // True when the year in which the book started being used equals the queried fiscal
            // year. Only then are the setup year movements from the finance init table added into
            // the year columns. The lifted == is also true when both sides are null.
            isSameYearQuery = Ac.Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(par.Sid)?.FYear == period?.FYear;
            // Must run before any SQL builder, since it fills atypeList and allAtypeId, the leaf
            // id list that every balance query filters on.
            GetAccountList();

            // When DisplayEndLevelAccount is false, SonNum is compared with itself and always
            // matches, so only the level range decides.
            if (atypeList.Where(main => main.Leveal >= par.ATypeGradeStart && main.Leveal <= par.ATypeGradeEnd && main.SonNum == (par.DisplayEndLevelAccount == false ? main.SonNum : 0)).Count() == 0)
                return new List<AccountBalanceTableListDto>();
            else
                return DataProcessing();
        }

        /// <summary>
        /// 数据汇总算法
        /// </summary>
        /// <returns></returns>
        private List<AccountBalanceTableListDto> DataProcessing()
        {
            // GetInitData also fills emptySumList, the placeholder summary rows that the later
            // joins attach totals to, so it must run first. The result is sorted by Cid, Type and
            // SortId. Account SortIds count up from 1, so each type's subtotal (SortId 100000)
            // follows its accounts, and the Type 7 grand total ends each currency's block.
            List<AccountBalanceTableListDto> initTable = GetInitData();
            // Movements dated within BillDateStart..BillDateEnd, filling the Current columns.
            List<AccountBalanceTableListDto> billCurrent = GetBillData(1);
            // Movements from the fiscal year start to BillDateEnd; this list is empty when period
            // is null.
            List<AccountBalanceTableListDto> billYear = GetBillData(2);


            // Two left joins on (Cid, Aid) keep every initTable row and use 0 for accounts without
            // movements. Year columns add the setup year amounts from initTable only for a
            // same-year query, while year quantities come from vouchers alone. End values come
            // from EndDataCalculation using the current-window movements, not the year ones.
            List<AccountBalanceTableListDto> BeforeFilter = (from main in initTable
                                                   join current in billCurrent on new { main.Cid, main.Aid } equals new { current.Cid, current.Aid } into currentTemp
                                                   from x in currentTemp.DefaultIfEmpty()
                                                   select new { main, current = x } into temp1
                                                   join year in billYear on new { temp1.main.Cid, temp1.main.Aid } equals new { year.Cid, year.Aid } into yearTemp
                                                   from y in yearTemp.DefaultIfEmpty()
                                                   select new { temp1, year = y } into temp2
                                                   select new AccountBalanceTableListDto
                                                   {
                                                       SortId = temp2.temp1.main.SortId,
                                                       Cid = temp2.temp1.main.Cid,
                                                       Aid = temp2.temp1.main.Aid,
                                                       Type = temp2.temp1.main.Type,
                                                       TypeId = temp2.temp1.main.TypeId,
                                                       Leveal = temp2.temp1.main.Leveal,
                                                       SonNum = temp2.temp1.main.SonNum,
                                                       UserCode = temp2.temp1.main.UserCode,
                                                       FullName = temp2.temp1.main.FullName,
                                                       AtypeDirection = temp2.temp1.main.AtypeDirection,
                                                       IniTotal = temp2.temp1.main.IniTotal,
                                                       IniTotalY = temp2.temp1.main.IniTotalY,
                                                       IniQty = temp2.temp1.main.IniQty,
                                                       CurrentBorrowTotal = temp2.temp1.current == null ? 0 : temp2.temp1.current.CurrentBorrowTotal,
                                                       CurrentBorrowTotalY = temp2.temp1.current == null ? 0 : temp2.temp1.current.CurrentBorrowTotalY,
                                                       CurrentBorrowQty = temp2.temp1.current == null ? 0 : temp2.temp1.current.CurrentBorrowQty,
                                                       CurrentLoanTotal = temp2.temp1.current == null ? 0 : temp2.temp1.current.CurrentLoanTotal,
                                                       CurrentLoanTotalY = temp2.temp1.current == null ? 0 : temp2.temp1.current.CurrentLoanTotalY,
                                                       CurrentLoanQty = temp2.temp1.current == null ? 0 : temp2.temp1.current.CurrentLoanQty,
                                                       YearBorrowTotal = (isSameYearQuery ? temp2.temp1.main.YearBorrowTotal : 0) + (temp2.year == null ? 0 : temp2.year.YearBorrowTotal),
                                                       YearBorrowTotalY = (isSameYearQuery ? temp2.temp1.main.YearBorrowTotalY : 0) + (temp2.year == null ? 0 : temp2.year.YearBorrowTotalY),
                                                       YearBorrowQty = temp2.year == null ? 0 : temp2.year.YearBorrowQty,
                                                       YearLoanTotal = (isSameYearQuery ? temp2.temp1.main.YearLoanTotal : 0) + (temp2.year == null ? 0 : temp2.year.YearLoanTotal),
                                                       YearLoanTotalY = (isSameYearQuery ? temp2.temp1.main.YearLoanTotalY : 0) + (temp2.year == null ? 0 : temp2.year.YearLoanTotalY),
                                                       YearLoanQty = temp2.year == null ? 0 : temp2.year.YearLoanQty,
                                                       EndTotal = EndDataCalculation(temp2.temp1.main.AtypeDirection, temp2.temp1.main, temp2.temp1.current, nameof(AccountBalanceTableListDto.EndTotal)),
                                                       EndTotalY = EndDataCalculation(temp2.temp1.main.AtypeDirection, temp2.temp1.main, temp2.temp1.current, nameof(AccountBalanceTableListDto.EndTotalY)),
                                                       EndQty = EndDataCalculation(temp2.temp1.main.AtypeDirection, temp2.temp1.main, temp2.temp1.current, nameof(AccountBalanceTableListDto.EndQty))
                                                   }).ToList();

            // Every SQL query filters on allAtypeId, which lists leaf ids only, so parent rows
            // (SonNum > 0) start at zero and get their values solely from this roll-up. leafList
            // and son hold the same objects as BeforeFilter, so the changes below land directly in
            // BeforeFilter.
            List<AccountBalanceTableListDto> leafList = BeforeFilter.Where(s => s.SonNum == 0).ToList();
            List<AccountBalanceTableListDto> son = BeforeFilter.Where(s => s.SonNum > 0).ToList();
            for (int index = 0; index < son.Count; index++)
            {
                AccountBalanceTableListDto item = son[index];
                //两级及以上科目的查找
                string typeId = item.TypeId;
                int length = typeId.Length;
                // A parent's leaves are those in the same currency whose TypeId starts with the
                // parent's TypeId and is longer. For example, parent "0001" covers leaf "00010002"
                // at any depth, so each leaf is added into every ancestor once.
                List<AccountBalanceTableListDto> itemSon = leafList.Where(i => i.Cid == item.Cid && i.TypeId.Length > length && i.TypeId.Substring(0, length) == typeId).ToList();
                //科目数据添加（科目方向相同，加。不同，减）

                foreach (var ItemSon in itemSon)
                {
                    // Opening, closing and quantity values are balances signed against each
                    // account's own direction, so a leaf of the opposite direction subtracts. A
                    // parent of direction 0 with leaves of IniTotal 50 (direction 0) and 20
                    // (direction 1) ends with 30.
                    item.IniQty = item.IniQty + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.IniQty : -1 * ItemSon.IniQty);
                    item.IniTotal = item.IniTotal + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.IniTotal : -1 * ItemSon.IniTotal);
                    item.IniTotalY = item.IniTotalY + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.IniTotalY : -1 * ItemSon.IniTotalY);

                    item.CurrentBorrowQty = item.CurrentBorrowQty + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.CurrentBorrowQty : -1 * ItemSon.CurrentBorrowQty);
                    // Borrow and loan movement amounts are added as they are, whatever the
                    // directions. Only their quantities follow the direction rule.
                    item.CurrentBorrowTotal = item.CurrentBorrowTotal + ItemSon.CurrentBorrowTotal;
                    item.CurrentBorrowTotalY = item.CurrentBorrowTotalY + ItemSon.CurrentBorrowTotalY;


                    item.CurrentLoanQty = item.CurrentLoanQty + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.CurrentLoanQty : -1 * ItemSon.CurrentLoanQty);
                    item.CurrentLoanTotal = item.CurrentLoanTotal + ItemSon.CurrentLoanTotal;
                    item.CurrentLoanTotalY = item.CurrentLoanTotalY + ItemSon.CurrentLoanTotalY;

                    item.YearBorrowQty = item.YearBorrowQty + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.YearBorrowQty : -1 * ItemSon.YearBorrowQty);
                    item.YearBorrowTotal = item.YearBorrowTotal + ItemSon.YearBorrowTotal;
                    item.YearBorrowTotalY = item.YearBorrowTotalY + ItemSon.YearBorrowTotalY;


                    item.YearLoanQty = item.YearLoanQty + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.YearLoanQty : -1 * ItemSon.YearLoanQty);
                    item.YearLoanTotal = item.YearLoanTotal + ItemSon.YearLoanTotal;
                    item.YearLoanTotalY = item.YearLoanTotalY + ItemSon.YearLoanTotalY;


                    // Closing values use the same direction rule as the opening ones, so a
                    // parent's closing balance stays consistent with its own opening plus
                    // movements.
                    item.EndQty = item.EndQty + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.EndQty : -1 * ItemSon.EndQty);
                    item.EndTotal = item.EndTotal + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.EndTotal : -1 * ItemSon.EndTotal);
                    item.EndTotalY = item.EndTotalY + (item.AtypeDirection == ItemSon.AtypeDirection ? ItemSon.EndTotalY : -1 * ItemSon.EndTotalY);
                }
            }
            //先做方向计算
            //据需要进行方向的更改，如果强制显示方向，则期初和期末使用相反的数值。
            bool isSelect = Ac.Core.Cache.CacheFinancialParameterSetting.Data.SameDirection;
            
              // Runs over every row, parents included, before the summaries read the leaves.
              // Directions start at 1 for accounts with AtypeDirection 1 and at -1 otherwise.
              // Prices come from the signed values first, and the flip below negates both total
              // and quantity, so a price is unchanged by it.
              BeforeFilter.Fill(x =>
              {
                  //给默认都是正方向
                  x.IniDirection = x.AtypeDirection == 1 ? 1 : -1;
                  x.EndDirection = x.AtypeDirection == 1 ? 1 : -1;

                  x.IniPrice = x.IniQty != 0 ? x.IniTotal / x.IniQty : 0;
                  x.EndPrice = x.EndQty != 0 ? x.EndTotal / x.EndQty : 0;

                  //仅体现方向的设置
                  if (isSelect == false)
                  {
                      // With the SameDirection setting off, a negative balance is shown as a
                      // positive amount on the opposite side: an account of direction 0 with
                      // EndTotal -40 becomes EndTotal 40 with EndDirection 1. With the setting on,
                      // negative amounts and the account direction are kept.
                      if (x.IniTotal < 0)
                      {
                          x.IniDirection = x.AtypeDirection == 1 ? -1 : 1;//它的方向得和科目方向相反
                          x.IniTotal = Math.Abs(x.IniTotal);
                          x.IniTotalY = -1 * x.IniTotalY;
                          x.IniQty = -1 * x.IniQty;
                      }
                      if (x.EndTotal < 0)
                      {
                          x.EndDirection = x.AtypeDirection == 1 ? -1 : 1;//它的方向得和科目方向相反
                          x.EndTotal = Math.Abs(x.EndTotal);
                          x.EndTotalY = -1 * x.EndTotalY;
                          x.EndQty = -1 * x.EndQty;
                      }
                  }
                  //方向根据金额判定
                  x.IniDirection = x.IniTotal == 0 ? 0 : x.IniDirection;
                  x.EndDirection = x.EndTotal == 0 ? 0 : x.EndDirection;
                  
              });

            //有了数据之后再做科目的两级及以上的合并计算
            List<AccountBalanceTableListDto> mainList = leafList.GroupBy(p => new { p.Cid, p.Type }).Select(p => new AccountBalanceTableListDto
            {
                Cid = p.Key.Cid,
                Type = p.Key.Type,
                IniQty = p.Sum(s => s.IniDirection == -1 ? s.IniQty : -1 * s.IniQty),
                IniTotal = p.Sum(s => s.IniDirection == -1 ? s.IniTotal : -1 * s.IniTotal),
                IniTotalY = p.Sum(s => s.IniDirection == -1 ? s.IniTotalY : -1 * s.IniTotalY),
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
                EndQty = p.Sum(s => s.EndDirection == -1 ? s.EndQty : -1 * s.EndQty),
                EndTotal = p.Sum(s => s.EndDirection == -1 ? s.EndTotal : -1 * s.EndTotal),
                EndTotalY = p.Sum(s => s.EndDirection == -1 ? s.EndTotalY : -1 * s.EndTotalY)
            }).ToList();

            //总合计
            List<AccountBalanceTableListDto> sumList = mainList.GroupBy(p => new { p.Cid }).Select(p => new AccountBalanceTableListDto
            {
                Cid = p.Key.Cid,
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
                EndTotalY = p.Sum(s => s.EndTotalY)
            }).ToList();

            //从呈现数据里补充总数固定95,97数据
            List<AccountBalanceTableListDto> countList = emptySumList.Join(mainList, main => new { main.Cid, main.Type }, item =>new  { item.Cid, item.Type }, (main, item) => new { main, item })
               .Where(a => a.main.SortId == 100000)
                .Select(a => new AccountBalanceTableListDto
                    {
                        SortId = a.main.SortId,
                        Cid = a.main.Cid,
                        Type = a.main.Type,
                        UserCode = a.main.UserCode,
                        IniTotal = a.item == null ? 0 : a.item.IniTotal,
                        IniTotalY = a.item == null ? 0 : a.item.IniTotalY,
                        IniQty = a.item == null ? 0 : a.item.IniQty,
                        CurrentBorrowTotal = a.item == null ? 0 : a.item.CurrentBorrowTotal,
                        CurrentBorrowTotalY = a.item == null ? 0 : a.item.CurrentBorrowTotalY,
                        CurrentBorrowQty = a.item == null ? 0 : a.item.CurrentBorrowQty,
                        CurrentLoanTotal = a.item == null ? 0 : a.item.CurrentLoanTotal,
                        CurrentLoanTotalY = a.item == null ? 0 : a.item.CurrentLoanTotalY,
                        CurrentLoanQty = a.item == null ? 0 : a.item.CurrentLoanQty,
                        YearBorrowTotal = a.item == null ? 0 : a.item.YearBorrowTotal,
                        YearBorrowTotalY = a.item == null ? 0 : a.item.YearBorrowTotalY,
                        YearBorrowQty = a.item == null ? 0 : a.item.YearBorrowQty,
                        YearLoanTotal = a.item == null ? 0 : a.item.YearLoanTotal,
                        YearLoanTotalY = a.item == null ? 0 : a.item.YearLoanTotalY,
                        YearLoanQty = a.item == null ? 0 : a.item.YearLoanQty,
                        EndTotal = a.item == null ? 0 : a.item.EndTotal,
                        EndTotalY = a.item == null ? 0 : a.item.EndTotalY,
                        EndQty = a.item == null ? 0 : a.item.EndQty,
                    }
                ).ToList();
            // mainList, above, sums the leaves per (Cid, Type) using the directions set in the
            // Fill: amounts with direction -1 add and all others subtract, so IniTotal 100 at -1
            // and 30 at 1 give 70. sumList adds those per Cid into Type 7. countList and this
            // query copy them into the emptySumList placeholders (SortId 100000 per type, 100010
            // for the total). Being inner joins, they yield no row for a placeholder without
            // matching sums.
            List<AccountBalanceTableListDto> empty3List = emptySumList.Join(sumList, main => new { main.Cid, main.Type }, item =>new  { item.Cid, item.Type }, (main, item) => new { main, item })
               .Where(a => a.main.SortId == 100010)
                .Select(a => new AccountBalanceTableListDto
                    {
                        SortId = a.main.SortId,
                        Cid = a.main.Cid,
                        Type = a.main.Type,
                        UserCode = a.main.UserCode,
                        IniTotal = a.item == null ? 0 : a.item.IniTotal,
                        IniTotalY = a.item == null ? 0 : a.item.IniTotalY,
                        IniQty = a.item == null ? 0 : a.item.IniQty,
                        CurrentBorrowTotal = a.item == null ? 0 : a.item.CurrentBorrowTotal,
                        CurrentBorrowTotalY = a.item == null ? 0 : a.item.CurrentBorrowTotalY,
                        CurrentBorrowQty = a.item == null ? 0 : a.item.CurrentBorrowQty,
                        CurrentLoanTotal = a.item == null ? 0 : a.item.CurrentLoanTotal,
                        CurrentLoanTotalY = a.item == null ? 0 : a.item.CurrentLoanTotalY,
                        CurrentLoanQty = a.item == null ? 0 : a.item.CurrentLoanQty,
                        YearBorrowTotal = a.item == null ? 0 : a.item.YearBorrowTotal,
                        YearBorrowTotalY = a.item == null ? 0 : a.item.YearBorrowTotalY,
                        YearBorrowQty = a.item == null ? 0 : a.item.YearBorrowQty,
                        YearLoanTotal = a.item == null ? 0 : a.item.YearLoanTotal,
                        YearLoanTotalY = a.item == null ? 0 : a.item.YearLoanTotalY,
                        YearLoanQty = a.item == null ? 0 : a.item.YearLoanQty,
                        EndTotal = a.item == null ? 0 : a.item.EndTotal,
                        EndTotalY = a.item == null ? 0 : a.item.EndTotalY,
                        EndQty = a.item == null ? 0 : a.item.EndQty,
                    }
                ).ToList();

            //合并1/2级、固定95+97数据、总合计
            List<AccountBalanceTableListDto> backSumList = countList.Union(empty3List).ToList();
            //根据数据已经更改好正负方向，重新设定科目方向。
            backSumList.Fill(x =>
            {
                x.IniPrice = x.IniQty != 0 ? x.IniTotal / x.IniQty : 0;//单价计算
                x.EndPrice = x.EndQty != 0 ? x.EndTotal / x.EndQty : 0;//单价计算
                // Summary sums use the convention where positive means the -1 side, so a negative
                // sum gets direction 1 and is stored as its absolute value, with TotalY and Qty
                // negated alongside. For example, EndTotal -25 becomes 25 with EndDirection 1.
                // Unlike account rows, this step ignores the SameDirection setting.
                x.IniDirection = x.IniTotal < 0 ? 1 : -1;//方向
                x.EndDirection = x.EndTotal < 0 ? 1 : -1;//方向

                if (x.IniTotal < 0)
                {
                    x.IniTotal = Math.Abs(x.IniTotal);
                    x.IniTotalY = -1 * x.IniTotalY;
                    x.IniQty = -1 * x.IniQty;
                }
                if (x.EndTotal < 0)
                {
                    x.EndTotal = Math.Abs(x.EndTotal);
                    x.EndTotalY = -1 * x.EndTotalY;
                    x.EndQty = -1 * x.EndQty;
                }

                //方向根据金额判定
                x.IniDirection = x.IniTotal == 0 ? 0 : x.IniDirection;
                x.EndDirection = x.EndTotal == 0 ? 0 : x.EndDirection;
            });

            //补充列表对应的其他条件
            var finalPredicate = PredicateBuilder.True<AccountBalanceTableListDto>();
            // These filters apply to account rows only. The summary rows were built earlier from
            // all leaves, so subtotals and the grand total still include accounts that the filters
            // hide.
            if (par.DisplayEndLevelAccount == false)
            {
                // Without DisplayEndLevelAccount, atypeList holds every level, so the level range
                // is applied here. With it, the account query has already restricted the levels.
                finalPredicate = finalPredicate.And(s => s.Leveal >= par.ATypeGradeStart && s.Leveal <= par.ATypeGradeEnd);
            }
            if (par.TotalStart != null)
            {
                // EndTotal is compared after the direction step, so wherever that step turned a
                // negative balance positive, the bounds apply to its magnitude.
                finalPredicate = finalPredicate.And(s => s.EndTotal >= par.TotalStart);
            }
            if (par.TotalEnd != null)
            {
                finalPredicate = finalPredicate.And(s => s.EndTotal <= par.TotalEnd);
            }

            BeforeFilter = BeforeFilter.Where(finalPredicate.Compile()).ToList();

            var predicate = PredicateBuilder.True<AccountBalanceTableListDto>();//默认条件为True(无条件)
            // ShowAccountsWithTotalData false keeps only rows with some current or year movement.
            // ShowAccountsWithoutData false also accepts rows with only an opening amount. When
            // both are false, the stricter movement test decides.
            if (par.ShowAccountsWithoutData == false || par.ShowAccountsWithTotalData == false)
            {
                if (par.ShowAccountsWithTotalData == false)
                    predicate = predicate.And(s => s.CurrentBorrowTotal != 0 || s.CurrentLoanTotal != 0 || s.YearBorrowTotal != 0 || s.YearLoanTotal != 0);
                if (par.ShowAccountsWithoutData == false)//不显示无数据的科目
                    predicate = predicate.And(s => s.IniTotal != 0 || s.CurrentBorrowTotal != 0 || s.CurrentLoanTotal != 0 || s.YearBorrowTotal != 0 || s.YearLoanTotal != 0);
            }

            //合并科目与固定科目的数据，进行筛选，需要位于原方向数据处理之后
            BeforeFilter = BeforeFilter.Where(predicate.Compile()).Union(backSumList).OrderBy(s => s.Cid).ThenBy(s => s.Type).ThenBy(s => s.SortId).ToList();

            //本年度非会计月时，强制让查询日期内的年发生额=0
            if (period == null)
            {
                // Without a fiscal year covering the range, the year columns are blanked on every
                // row, summary rows included. This also removes any setup year amounts that were
                // added in GetInitData.
                BeforeFilter.Fill(x =>
                {
                    x.YearBorrowTotal = 0;
                    x.YearBorrowTotalY = 0;
                    x.YearBorrowQty = 0;
                    x.YearLoanTotal = 0;
                    x.YearLoanTotalY = 0;
                    x.YearLoanQty = 0;
                });
            }

            return BeforeFilter;
        }

        /// <summary>
        /// 期末数据计算
        /// </summary>
        /// <param name="atypeDirection"></param>
        /// <param name="ini"></param>
        /// <param name="current"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private decimal EndDataCalculation(int atypeDirection, AccountBalanceTableListDto ini, AccountBalanceTableListDto current, string propertyName)
        {
            // Returns EndTotal, EndTotalY or EndQty as chosen by propertyName; any other name
            // yields 0. Closing equals opening plus the net current movement measured in the
            // account's direction: direction 1 adds loan minus borrow, and any other value adds
            // borrow minus loan. For example, direction 0 with IniTotal 100, borrow 30 and loan 10
            // gives 120. Null rows count as zeros, as happens for accounts without movements.
            ini = ini ?? new AccountBalanceTableListDto();
            current = current ?? new AccountBalanceTableListDto();
            decimal result = default;
            if (propertyName == nameof(AccountBalanceTableListDto.EndTotal))
            {
                result = ini.IniTotal + (atypeDirection == 1 ? (current.CurrentLoanTotal - current.CurrentBorrowTotal) : (current.CurrentBorrowTotal - current.CurrentLoanTotal));
            }
            else if (propertyName == nameof(AccountBalanceTableListDto.EndTotalY))
            {
                result = ini.IniTotalY + (atypeDirection == 1 ? (current.CurrentLoanTotalY - current.CurrentBorrowTotalY) : (current.CurrentBorrowTotalY - current.CurrentLoanTotalY));
            }
            else if (propertyName == nameof(AccountBalanceTableListDto.EndQty))
            {
                result = ini.IniQty + (atypeDirection == 1 ? (current.CurrentLoanQty - current.CurrentBorrowQty) : (current.CurrentBorrowQty - current.CurrentLoanQty));
            }
            return result;
        }

        /// <summary>
        /// 查询财务接入表
        /// </summary>
        /// <returns></returns>
        private List<FinanceInitDto> GetFinanceInit()
        {
            // Reads setup balances per account from Ac_Bas_Finance_Init, limited to the book
            // (Sid), the leaf ids in allAtypeId and, if one is requested, a single currency. The
            // columns depend on BookFormats: 本位币 gives base amounts only, 外币 adds quantities from
            // the item table, and 全部 adds the Y amounts.
            string sql = string.Empty;
            string colunmCid = string.Empty;
            string groupByCid = string.Empty;
            string where = string.Empty;

            #region 条件生成


            where = $" a.Sid = {par.Sid} AND a.Aid IN ({allAtypeId})" + (par.Cid != -1 ? $" AND a.Cid = {par.Cid} " : string.Empty);


            // With a specific currency, Cid is selected and grouped so that each row can be
            // matched to table rows by (Cid, Aid).
            if (par.Cid != -1)
            {
                colunmCid += " ,a.Cid  ";
                groupByCid += " , a.Cid";
            }

            if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.本位币)
            {
                sql = $@"
                SELECT  
	                a.Aid, d.Direction {colunmCid}
	                ,SUM( a.YearTotal)YearTotal, SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan
                FROM dbo.Ac_Bas_Finance_Init a 
                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                WHERE {where}
                GROUP BY a.Aid ,d.Direction  {groupByCid} ";

            }
            else if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.外币)
            {
                // Each header can repeat once per joined item row. Only the first row of each
                // Aid/Cid partition contributes the year amounts, while IniQty is summed over all
                // item rows. ORDER BY GETDATE() imposes no order, so which row counts as first is
                // arbitrary.
                sql = $@"
                SELECT 
	                a.Aid, d.Direction {colunmCid}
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
		                WHERE  {where}
                ) a JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                GROUP BY a.Aid,d.Direction   {groupByCid} ";
            }
            else if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.全部)
            {
                // Always grouped by Cid, so multicurrency tables get one setup row per account and
                // currency.
                sql = $@"
                SELECT  
	                a.Aid,d.Direction ,a.Cid ,
	                SUM( a.YearTotal)YearTotal, SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan ,
	                SUM( a.YearTotalY)YearTotalY, SUM(a.YearBorrowY )YearBorrowY, SUM(a.YearLoanY )YearLoanY 
                FROM dbo.Ac_Bas_Finance_Init a 
                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                WHERE {where}
                GROUP BY a.Aid,d.Direction,a.Cid ";
            }
            #endregion

            return DbManger.SqlQueryable<FinanceInitDto>(sql).ToList();
        }

        /// <summary>
        /// 查询总数据初始值
        /// </summary>
        /// <returns></returns>
        private List<BillInitDto> GetBillInit()
        {
            // Sums, per leaf account (and per currency when grouped), the movements of vouchers
            // dated before BillDateStart, signed by the account's direction. IniCalculation adds
            // these sums to the setup balance. Only vouchers in state 3 (or 0 and 3 with
            // IncludeUnbookkeptVouchers) with RedState 0 count, and the join to Ac_Bas_Period
            // keeps only those dated inside a period of the same book.
            string sql = string.Empty;
            string where = string.Empty;
            string colunmCid = string.Empty;
            string groupByCid = string.Empty;

            #region 条件生成

            where = $@"  a.Sid = {par.Sid} AND a.BillDate < '{par.BillDateStart.Format("yyyy-MM-dd")}' AND { (par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({allAtypeId}) ";
            // Vouchers with SourceType 2 are left out unless IncludingProfitVoucher is set.
            if (par.IncludingProfitVoucher == false)
                where += " AND a.SourceType != 2 ";
            // A Cid above 1 filters on that exact currency. Cid 0 and 1 are treated as the same
            // currency, and the inner query maps both to the requested Cid 0, or else to 1.
            if (par.Cid != -1)
                where += (par.Cid > 1 ? " AND b.Cid = " + par.Cid : " AND b.Cid In (0,1) ");

            // Cid is selected and grouped only in multicurrency mode or when a specific currency
            // is requested.
            if (isMulticurrency || par.Cid != -1)
            {
                colunmCid += " , t.cid ";
                groupByCid += " , t.cid ";
            }

            if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.外币)
            {
                // Each line's quantity is signed by its side against the account's direction. For
                // direction 0, a line with a nonzero BorrowTotal adds its Qty and any other line
                // subtracts it, so borrow lines totalling 5 and a loan line of 2 give 3.
                colunmCid += $@" , CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE - t.Qty END   )
                     ELSE SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE - t.Qty END   ) END AS  Qty ";
            }
            else if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.全部)
            {
                // TotalY applies the same side rule to each line's Total column.
                colunmCid += $@" ,  CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Total ELSE - t.Total END   )
	                ELSE  SUM(CASE WHEN t.LoanTotal != 0 THEN t.Total ELSE - t.Total END   ) END AS  TotalY ";
            }
            #endregion

            // Total is borrow minus loan for direction 0 and loan minus borrow otherwise. For
            // example, borrow 300 and loan 120 give 180 for direction 0 and -180 for direction 1.
            sql = $@"
                SELECT t.Aid   {colunmCid}
                ,CASE WHEN t.Direction = 0 THEN SUM( t.BorrowTotal - t.LoanTotal) ELSE  SUM( t.LoanTotal - t.BorrowTotal) END AS  Total
                FROM (
	                SELECT 
		                CASE WHEN b.Cid IN (0,1) THEN {(par.Cid == 0 ? 0 : 1)} ELSE b.Cid END AS Cid ,
		                b.Aid,
		             
		                b.Total , b.BorrowTotal ,b.LoanTotal ,b.Qty,
		                d.Direction
	                FROM dbo.Ac_Bill_Voucher_Index a 
	                JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
	                JOIN dbo.Ac_Bas_Account d ON b.Aid = d.Id
	                WHERE {where}
                 ) t
                GROUP BY  t.Aid ,t.Direction   {groupByCid} ";
            return DbManger.SqlQueryable<BillInitDto>(sql).ToList();
        }

        /// <summary>
        /// 初始数据
        /// 查询凭证状态科目的计算
        /// </summary>
        /// <returns>计算完成的表格数据</returns>
        private List<AccountBalanceTableListDto> GetInitData()
        {
            // Builds the base table: one row per account in atypeList for each currency in the
            // loop, left-joined by (Cid, Aid) to the setup balances and to the voucher sums before
            // the start date. It also rebuilds emptySumList with the placeholder summary rows.
            // Opening values come from IniCalculation, and year amounts come from setup data only
            // for a same-year query. Movement and closing columns are left for DataProcessing.
            List<FinanceInitDto> otherData = GetFinanceInit();
            List<BillInitDto> billInit = GetBillInit();
            
            List<AccountBalanceTableListDto> tableInit = new List<AccountBalanceTableListDto>();
            //账本账社科目类型初始化
            emptySumList = new List<AccountBalanceTableListDto>();
            //循环账本0(是币种但不是汇总，不是币种是0)
            int[] currenLoop = isMulticurrency ? currencyList.Select(p => p.cid).ToArray() : new int[] { par.Cid == -1 ? 0 : par.Cid };
            //循环科目组别
            int[] typeLoop = atypeList.GroupBy(p => new { p.Type }).Select(p => p.Key.Type).ToArray();
            // Indexed by account type, so types must lie in 0..6; any other type throws
            // IndexOutOfRangeException at the lookup below.
            string[] emptyTypename = { "", "资产", "负债", "共同", "权益", "成本", "损益" };
            //第一次相同数据的处理
            //科目数据初始化
            foreach (int cid in currenLoop)
            {
                // SortId restarts at 1 for each currency and follows atypeList's UserCode order.
                // The final sort relies on it to list accounts in code order within a type.
                int sortid = 1;
                //科目基础数据
                foreach (Ac_Bas_Account_Dto item in atypeList)
                {
                    //科目默认无数据行数据初始化
                    AccountBalanceTableListDto error = new AccountBalanceTableListDto();
                    error.SortId = sortid++;
                    error.Cid = cid;
                    error.Aid = item.Id;
                    error.Type = item.Type;
                    error.TypeId = item.TypeId;
                    error.Leveal = item.Leveal;
                    error.SonNum = item.SonNum;
                    error.UserCode = item.UserCode;
                    error.FullName = item.FullName;
                    error.AtypeDirection = Convert.ToInt32(item.Direction);//方向是手动传入的，所以不和账套一样
                    tableInit.Add(error);
                }
                //固定95+97数据处理
                foreach (int type in typeLoop)
                {
                    // One subtotal placeholder per account type present in atypeList, per
                    // currency; UserCode carries the type's display name.
                    AccountBalanceTableListDto bala95 = new AccountBalanceTableListDto();
                    bala95.SortId = 100000;
                    bala95.Cid = cid;
                    bala95.Type = type;
                    bala95.UserCode = emptyTypename[type];
                    emptySumList.Add(bala95);
                }
                //总合计行
                emptySumList.Add(new AccountBalanceTableListDto() { SortId = 100010, Cid = cid, Type = 7, UserCode = "总计" });
            }

            // Both joins are left joins built from GroupJoin and DefaultIfEmpty. Unmatched sides
            // reach IniCalculation as null, which it treats as zeros.
            return tableInit.GroupJoin(otherData, main => new { main.Cid, main.Aid }, a => new { a.Cid, a.Aid }, (main, MainFinance) => new { main, MainFinance }).SelectMany(a => a.MainFinance.DefaultIfEmpty(), (a, finance) => new { a, finance })
                .GroupJoin(billInit, a => new { a.a.main.Cid, a.a.main.Aid }, b => new { b.Cid, b.Aid }, (a, MainBill) => new { a, MainBill }).SelectMany(a => a.MainBill.DefaultIfEmpty(), (a, bill) => new AccountBalanceTableListDto
                {
                    //账户行数据处理
                    SortId = a.a.a.main.SortId,
                    Cid = a.a.a.main.Cid,
                    Aid = a.a.a.main.Aid,
                    Type = a.a.a.main.Type,
                    TypeId = a.a.a.main.TypeId,
                    Leveal = a.a.a.main.Leveal,
                    SonNum = a.a.a.main.SonNum,
                    UserCode = a.a.a.main.UserCode,
                    FullName = a.a.a.main.FullName,
                    AtypeDirection = a.a.a.main.AtypeDirection,
                    IniTotal = IniCalculation(a.a.finance, bill, nameof(AccountBalanceTableListDto.IniTotal)),
                    IniTotalY = IniCalculation(a.a.finance, bill, nameof(AccountBalanceTableListDto.IniTotalY)),
                    YearBorrowTotal = isSameYearQuery ? (a.a.finance ?? new FinanceInitDto()).YearBorrow : 0,
                    YearBorrowTotalY = isSameYearQuery ? (a.a.finance ?? new FinanceInitDto()).YearBorrowY : 0,
                    YearLoanTotal = isSameYearQuery ? (a.a.finance ?? new FinanceInitDto()).YearLoan : 0,
                    YearLoanTotalY = isSameYearQuery ? (a.a.finance ?? new FinanceInitDto()).YearLoanY : 0,
                    IniQty = IniCalculation(a.a.finance, bill, nameof(AccountBalanceTableListDto.IniQty)),
                    IniPrice = IniCalculation(a.a.finance, bill, nameof(AccountBalanceTableListDto.IniPrice))
                }).ToList();
        }

        /// <summary>
        /// 期初计算
        /// </summary>
        /// <param name="finance"></param>
        /// <param name="bill"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private decimal IniCalculation(FinanceInitDto finance, BillInitDto bill, string propertyName)
        {
            // The opening balance is the setup YearTotal, plus the setup year movement in the
            // account's direction, plus the voucher net before the start date. Direction true adds
            // loan minus borrow and false adds borrow minus loan, so YearTotal 1000, Direction
            // false, YearBorrow 200, YearLoan 50 and bill Total 30 give 1180. An unknown
            // propertyName returns 0.
            finance = finance ?? new FinanceInitDto();
            bill = bill ?? new BillInitDto();
            decimal result = default;
            if (propertyName == nameof(AccountBalanceTableListDto.IniTotal))
            {
                result = finance.YearTotal + (finance.Direction ? (finance.YearLoan - finance.YearBorrow) : (finance.YearBorrow - finance.YearLoan)) + bill.Total;
            }
            else if (propertyName == nameof(AccountBalanceTableListDto.IniTotalY))
            {
                result = finance.YearTotalY + (finance.Direction ? (finance.YearLoanY - finance.YearBorrowY) : (finance.YearBorrowY - finance.YearLoanY)) + bill.TotalY;
            }
            else if (propertyName == nameof(AccountBalanceTableListDto.IniQty))
            {
                result = finance.IniQty + bill.Qty;
            }
            else if (propertyName == nameof(AccountBalanceTableListDto.IniPrice))
            {
                var init = finance.YearTotal + (finance.Direction ? (finance.YearLoan - finance.YearBorrow) : (finance.YearBorrow - finance.YearLoan)) + bill.Total;
                var qty = finance.IniQty + bill.Qty;
                // The price is the opening amount divided by the opening quantity, or 0 when the
                // quantity is 0.
                result = qty != 0 ? init / qty : 0;
            }

            return result;
        }

        /// <summary>
        /// 根据不同条件获取，查询科目的凭证当月及本年值
        /// </summary>
        /// <param name="type">1 当月，2.本年</param>
        /// <returns></returns>
        private List<AccountBalanceTableListDto> GetBillData(int type)
        {
            // Sums borrow and loan movements per leaf account (and per currency when grouped) over
            // a date window with both ends inclusive. Type 1 covers BillDateStart..BillDateEnd and
            // fills the Current columns; type 2 covers the fiscal year start to BillDateEnd and
            // fills the Year columns. The voucher filters match GetBillInit. 外币 adds per-side
            // quantities and 全部 adds per-side TotalY.
            string sql = string.Empty;
            string where = string.Empty;
            string colunmCid = string.Empty;
            string groupByCid = string.Empty;

            #region where条件生成

            where = $" a.Sid = {par.Sid} ";
            if (type == 1)
            {
                where += $" AND a.BillDate BETWEEN  '{par.BillDateStart.Format("yyyy-MM-dd")}' AND  '{ par.BillDateEnd.Format("yyyy-MM-dd")}' ";
            }
            else if (type == 2)
            {
                // Without a fiscal year there is no year start, so no year movements are returned.
                if (period == null)
                    return new List<Ac.Model.Report.AccountBalanceTableListDto>();
                where += $" AND a.BillDate BETWEEN  '{period.FbeginData.Format("yyyy-MM-dd")}' AND  '{ par.BillDateEnd.Format("yyyy-MM-dd")}' ";
            }
            where += $@"  AND { (par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({allAtypeId}) ";
            if (par.IncludingProfitVoucher == false)
                where += " AND a.SourceType != 2 ";
            if (par.Cid != -1)
                where += (par.Cid > 1 ? " AND b.Cid = " + par.Cid : " AND b.Cid In (0,1) ");

            if (isMulticurrency || par.Cid != -1)
            {
                colunmCid = " ,t.cid ";
                groupByCid += " ,t.cid ";
            }
            #endregion

            #region SQL生成
            if (type == 1)
            {
                colunmCid = " t.Aid  " + colunmCid + @"  ,
                SUM(t.BorrowTotal) AS CurrentBorrowTotal,
                SUM(t.LoanTotal) AS CurrentLoanTotal ";
                if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.外币)
                {
                    // A line's quantity counts toward the borrow side when its BorrowTotal is
                    // nonzero and toward the loan side when its LoanTotal is nonzero. A line with
                    // both amounts zero adds to neither.
                    colunmCid += @" , SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE 0 END) CurrentBorrowQty,
                                        SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE 0 END) CurrentLoanQty ";
                }
                else if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.全部)
                {
                    // Each side's TotalY comes from the line's Total column, chosen by which
                    // side's amount is nonzero.
                    colunmCid += @" , SUM( CASE WHEN t.BorrowTotal !=0 THEN t.Total ELSE 0 END ) AS CurrentBorrowTotalY,
                SUM( CASE WHEN t.LoanTotal !=0 THEN t.Total ELSE 0 END ) AS CurrentLoanTotalY  ";
                }
            }
            else if (type == 2)
            {
                colunmCid = " t.Aid  " + colunmCid + @"  ,
                SUM(t.BorrowTotal) AS YearBorrowTotal,
                SUM(t.LoanTotal) AS YearLoanTotal ";
                if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.外币)
                {
                    colunmCid += @" , SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE 0 END) YearBorrowQty,
                                        SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE 0 END) YearLoanQty ";
                }
                else if (par.BookFormats == Ac.Model.Enum.Report.BookFormat.全部)
                {
                    colunmCid += @" , SUM( CASE WHEN t.BorrowTotal !=0 THEN t.Total ELSE 0 END ) AS YearBorrowTotalY,
                SUM( CASE WHEN t.LoanTotal !=0 THEN t.Total ELSE 0 END ) AS YearLoanTotalY   ";
                }
            }

            sql = $@"SELECT {colunmCid}
                        FROM (
	                        SELECT 
		                        CASE WHEN b.Cid IN (0,1) THEN {(par.Cid == 0 ? 0 : 1)} ELSE b.Cid END AS Cid ,
		                        b.Aid,
		                      
		                        b.Total , b.BorrowTotal ,b.LoanTotal ,b.Qty,
		                        d.Direction
	                        FROM dbo.Ac_Bill_Voucher_Index a 
	                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                        JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
	                        JOIN dbo.Ac_Bas_Account d ON b.Aid = d.Id
	                        WHERE {where}
                         ) t
                        GROUP BY 
                        t.Aid  {groupByCid}  ";
            #endregion

            return DbManger.SqlQueryable<AccountBalanceTableListDto>(sql).ToList();
        }

        /// <summary>
        /// 获取会计月的开始日期和结束日期
        /// </summary>
        private Ac_Bas_Period_Db GetPeriodDate()
        {
            // Collapses the book's periods into one span per FYear, from the earliest begin to the
            // latest end, and picks a year whose span contains both BillDateStart and BillDateEnd.
            // A range crossing two fiscal years finds no row, and the rest of the code handles
            // period as null. The dates and Sid are passed as SugarParameters.
            string sql = @"SELECT TOP 1 * FROM (
                        SELECT FYear, MIN(FbeginData)FbeginData, MAX(FEndData) FEndData  FROM dbo.Ac_Bas_Period WHERE Sid = @ParSid  GROUP BY FYear
                    ) t WHERE t.FbeginData <= @BillDateStart AND @BillDateEnd <= t.FEndData";
            period = DbManger.Ado.SqlQuerySingle<Ac_Bas_Period_Db>(sql, new[] { new SugarParameter("@ParSid", par.Sid), new SugarParameter("@BillDateStart", par.BillDateStart), new SugarParameter("@BillDateEnd", par.BillDateEnd) });
            return period;
        }

        /// <summary>
        /// 获取查询的科目列表数据
        /// </summary>
        /// <returns></returns>
        private List<Ac_Bas_Account_Dto> GetAccountList()
        {
            // Builds the WHERE clause for Ac_Bas_Account from the book, the UserCode range,
            // AccountType (0 means any type) and, with DisplayEndLevelAccount, leaves within the
            // level range. Accounts with an empty UserCode are excluded. Rows come back ordered by
            // UserCode, and GetInitData's SortId preserves that order. allAtypeId then keeps only
            // the leaf ids.
            string sql = string.Format(" Sid  = {0} AND UserCode !=''  ", par.Sid);//默认条件
            if (!string.IsNullOrEmpty(par.UserCodeStart))//科目目录范围时1
            {
                // Single quotes are doubled so the code stays inside the SQL string literal.
                sql += string.Format(" AND UserCode >='{0}' ", par.UserCodeStart.Replace("'", "''"));
            }
            if (!string.IsNullOrEmpty(par.UserCodeEnd))
            {
                // When both bounds are given, the end becomes an exclusive < on
                // par.UserCodeEnd.EndAddOne(). When only the end is given, it is an inclusive <=
                // on par.UserCodeEnd itself.
                if (string.IsNullOrEmpty(par.UserCodeStart).Equals(string.IsNullOrEmpty(par.UserCodeEnd)))
                {
                    sql += string.Format(" AND UserCode <'{0}' ", par.UserCodeEnd.EndAddOne().Replace("'", "''"));
                }
                else
                {
                    sql += string.Format(" AND UserCode <='{0}' ", par.UserCodeEnd.Replace("'", "''"));
                }
            }
            // An AccountType of 0 adds no type condition.
            if (par.AccountType != 0)
            {
                sql += " AND [Type] =  " + (int)par.AccountType;
            }
            if (par.DisplayEndLevelAccount == true)
            {
                sql += $" AND SonNum = 0  AND Leveal >= {par.ATypeGradeStart} AND Leveal <= {par.ATypeGradeEnd} ";
            }

            string sqlstr = $" SELECT id,FullName,TypeId,UserCode,SonNum ,Leveal,Direction ,[Type]   FROM dbo.Ac_Bas_Account  WHERE {sql}   ORDER BY UserCode ";
            //查询科目数据返回
            atypeList = DbManger.SqlQueryable<Ac_Bas_Account_Dto>(sqlstr).ToList();

            //组合科目查询时的科目条件（1.科目目录，2.科目类型范围）
            allAtypeId =   string.Join(",",atypeList.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());
            // The list is also kept in atypeList, which GetPageList's level check, GetInitData's
            // row loop and its type loop read.
            return atypeList;
        }
    }
}
