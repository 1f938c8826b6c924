/*
 * Builds a day-by-day cash fund report per cashier account and currency. It selects the accounts
 * that match the query and lays out one row per account, currency and day of the range. It then
 * attaches each pair's opening balance and each day's debit and credit sums from the journal, and
 * runs a balance forward from row to row. GetList is the entry point and fills the instance fields
 * the private steps read. GetMainData must run before the two query helpers because it sets
 * cidArray.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Cashier.Report;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ac.Business.TypeS.Cashier.Report
{
    public partial class CashierFundDailyReportService : ICashierFundDailyReportService
    {
        /// <summary>
        /// Output of DataProcessing; when no account matches, GetList returns the empty cashierList
        /// and this field is not rebuilt.
        /// </summary>
        private List<CashierFundDailyReportDto> result;
        private CashierFundDailyReportQueryParams requestParameters;

        private List<CashierFundDailyReportDto> cashierList;
        /// <summary>
        /// Ids of the selected accounts, read by the initial-balance query and both journal
        /// queries.
        /// </summary>
        private long[] caidArray;
        /// <summary>
        /// Currencies in the report; set by GetMainData, then used as the currency filter by the
        /// queries.
        /// </summary>
        private int[] cidArray;
        public List<CashierFundDailyReportDto> GetList(CashierFundDailyReportQueryParams par)
        {
            requestParameters = par;
            // Each filter applies only when set: an empty Caids array means all accounts, and -1
            // for AccountType or AccountState means any. AccountState 1 selects stopped accounts,
            // and any other value selects non-stopped ones.
            cashierList =
                DbManger.BizDb
                    .Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db>((p, p1) => p.Aid == p1.Id)
                    .WhereIF(par.Caids.Length != 0, p => par.Caids.Contains(p.Id))
                    .WhereIF(par.AccountType != -1, p => p.AccountType == par.AccountType)
                    .WhereIF(par.AccountState != -1, p => p.IsStop == (par.AccountState == 1 ? true : false))
                    .Select((p, p1) => new CashierFundDailyReportDto
                    {
                        Caid = p.Id,
                        UserCode = p.UserCode,
                        FullName = p.FullName,
                        AUserCode = p1.UserCode,
                        AFullName = p1.FullName
                    })
                    .ToList();

            if (!cashierList.Any())
            {
                return cashierList;
            }
            // Sorting by UserCode fixes the order of the report rows, since GetMainData walks
            // cashierList in this order.
            cashierList = cashierList.OrderBy(p => p.UserCode).ToList();
            this.caidArray = this.cashierList.Select(p => p.Caid).ToArray();
            this.DataProcessing();
            return result;
        }

        private void DataProcessing()
        {
            // The three lists must be built in this order, because GetMainData sets cidArray and
            // both queries filter by it.
            var mainDataList = GetMainData();
            var initList = GetCashierInitData();
            var billList = GetCashierBillData(false);
            // Left-joins each layout row to its opening balance by account and currency, then to
            // that day's journal sums by account, currency and date. A missing match becomes an
            // empty DTO, so days without movement keep their row. Only the first day of each pair
            // takes the opening balance, so TotalToday there is opening plus debits minus credits,
            // and later rows start at 0 for the loop below.
            result = mainDataList.GroupJoin(
                initList,
                m => new { m.Caid, m.Cid },
                y => new { y.Caid, y.Cid },
                (m, temp) => new { m, temp }
                ).SelectMany(
                    a => a.temp.DefaultIfEmpty(new CashierFundDailyReportDto()),
                    (a, ini) => new { a, ini }).GroupJoin(
                        billList,
                        a => new { a.a.m.Caid, a.a.m.Cid, a.a.m.BusinessDate },
                        a => new { a.Caid, a.Cid, a.BusinessDate },
                        (a, temp1) => new { a, temp1 }).SelectMany(
                            a => a.temp1.DefaultIfEmpty(new CashierFundDailyReportDto()),
                            (a, bill) => new CashierFundDailyReportDto
                            {
                                Caid = a.a.a.m.Caid,
                                UserCode = a.a.a.m.UserCode,
                                FullName = a.a.a.m.FullName,
                                AFullName = a.a.a.m.AFullName,
                                AUserCode = a.a.a.m.AUserCode,

                                Cid = a.a.a.m.Cid,
                                CidShow = a.a.a.m.CidShow,
                                BusinessDate = a.a.a.m.BusinessDate,
                                IsFirstLine = a.a.a.m.IsFirstLine,
                                IsShow = true,
                                HideFullName = a.a.a.m.HideFullName,

                                TotalYesterday = a.a.a.m.IsFirstLine ? a.a.ini.TotalYesterday : 0,
                                TotalJ = bill.TotalJ,
                                TotalD = bill.TotalD,
                                TotalToday = a.a.a.m.IsFirstLine ? a.a.ini.TotalYesterday + bill.TotalJ - bill.TotalD : 0
                            }

                            ).ToList();
            //明细展示隐藏合计为0的行
            int i = -2;
            // i trails the loop index by one, so result[i] is the previous row; the first row is
            // always a first line, so index -1 is never read. Rows of one account and currency run
            // consecutively by date, which makes this a running balance. With an opening 100 and
            // day one debit 50, credit 20, day one closes at 130; a day two without movement gets
            // yesterday 130, today 130 and is marked hidden.
            foreach (var item in result)
            {
                i++;
                if (item.IsFirstLine == false)
                {
                    item.TotalToday = result[i].TotalToday + item.TotalJ - item.TotalD;
                    item.TotalYesterday = item.TotalToday - item.TotalJ + item.TotalD;
                    if (item.TotalD == 0 && item.TotalJ == 0)
                    {
                        item.IsShow = false;
                    }
                }
            }

            // Hidden rows are dropped only on request; first lines always stay because IsShow is
            // cleared only on later days.
            if (requestParameters.NotDisplayDateWithTotal)
            {
                result = result.Where(p => p.IsShow).ToList();
            }
        }

        //获取主要数据
        private List<CashierFundDailyReportDto> GetMainData()
        {
            // Inclusive day count, so a one-day range gives 1. A DateEnd before DateStart gives
            // zero or a negative count, and a negative capacity makes the List constructor throw.
            int dateNumber = (requestParameters.DateEnd - requestParameters.DateStart).Days + 1;
            // A Cid of 1 or more restricts the report to that currency; otherwise every cached
            // currency is used, ordered by full name.
            if (requestParameters.Cid >= 1)
            {
                cidArray = new int[] { requestParameters.Cid };
            }
            else
            {
                cidArray = CacheCurrency.Data.OrderBy(p => p.fullname).Select(p => p.cid).ToArray();
            }
            // Template of one row per day; only the first day is marked IsFirstLine, which later
            // decides which row gets the opening balance.
            var list = new List<CashierFundDailyReportDto>(dateNumber);
            for (int i = 0; i < dateNumber; i++)
            {
                list.Add(new CashierFundDailyReportDto
                {
                    IsFirstLine = i == 0,
                    BusinessDate = requestParameters.DateStart.AddDays(i)
                });
            }
            // Rows come out grouped by account, then currency, then date: 2 accounts, 2 currencies
            // and 3 days give 12 rows, the order the running balance in DataProcessing relies on.
            var result = new List<CashierFundDailyReportDto>(dateNumber * cashierList.Count * cidArray.Length);
            foreach (var item in cashierList)
            {
                var dateList = list.MappingList<CashierFundDailyReportDto>();
                foreach (var itemD in dateList)
                {
                    itemD.Caid = item.Caid;
                    // Names go on the first day only, while HideFullName is set on every day.
                    if (itemD.IsFirstLine)
                    {
                        itemD.UserCode = item.UserCode;
                        itemD.FullName = item.FullName;
                        itemD.AUserCode = item.AUserCode;
                        itemD.AFullName = item.AFullName;
                    }
                    itemD.HideFullName = item.FullName;
                }
                foreach (var itemc in cidArray)
                {
                    var currencyList = dateList.MappingList<CashierFundDailyReportDto>();
                    foreach (var itemr in currencyList)
                    {
                        itemr.Cid = itemc;
                        // CidShow, like the names, is filled only on the first day of each
                        // currency block.
                        if (itemr.IsFirstLine)
                        {
                            itemr.CidShow = itemc;
                        }
                    }
                    result.AddRange(currencyList);
                }
            }
            return result;
        }

        //获取初始数据
        private List<CashierFundDailyReportDto> GetCashierInitData()
        {
            // Stored initial balances for the selected accounts. With one currency an equality
            // test is used, with several a list test, and with none the currency filter is
            // skipped.
            List<CashierFundDailyReportDto> initList = DbManger
                .Queryable<Ac_Bas_Cashier_Account_Init_Db>()
                .Where(p => caidArray.Contains(p.Caid))
                .WhereIF(cidArray.Length > 1, p => cidArray.Contains(p.Cid))
                .WhereIF(cidArray.Length == 1, p => p.Cid == cidArray[0])
                .Select(p => new CashierFundDailyReportDto { Caid = p.Caid, Cid = p.Cid, TotalYesterday = p.IniTotalY }).ToList();
            #region 获取开始前的数据
            List<CashierFundDailyReportDto> list = GetCashierBillData(true);
            #endregion
            var result = new List<CashierFundDailyReportDto>();
            // Initial rows and pre-range journal sums for the same account and currency fold into
            // one opening figure: an initial 500 with earlier debits 200 and credits 50 gives 650.
            // A pair found in only one of the two sources still gets a row.
            foreach (var item in initList.Union(list).GroupBy(p => new { p.Caid, p.Cid }))
            {
                result.Add(new CashierFundDailyReportDto
                {
                    Caid = item.Key.Caid,
                    Cid = item.Key.Cid,
                    TotalYesterday = item.Sum(p => (p.TotalYesterday + p.TotalJ) - p.TotalD)
                });
            }
            return result;
        }

        /// <summary>
        /// Journal debits and credits (original currency) of the accounts and currencies in the
        /// request. When isIni is true, the rows dated before DateStart, one sum per account and
        /// currency; when false, DateStart through DateEnd, one sum per account, currency and day.
        /// </summary>
        private List<CashierFundDailyReportDto> GetCashierBillData(bool isIni)
        {
            // dateEnd is the day after DateEnd, so the exclusive upper bound still takes every
            // entry on the last day whatever its time.
            DateTime dateStart = requestParameters.DateStart.Date;
            DateTime dateEnd = requestParameters.DateEnd.Date.AddDays(1);
            var rows = DbManger
                .Queryable<Ac.Model.Cashier.Bill.Ac_Bill_Cashier_Journal_Db>()
                .Where(p => caidArray.Contains(p.Caid))
                .WhereIF(cidArray.Length > 1, p => cidArray.Contains(p.Cid))
                .WhereIF(cidArray.Length == 1, p => p.Cid == cidArray[0])
                .WhereIF(isIni, p => p.BusinessDate < dateStart)
                .WhereIF(!isIni, p => p.BusinessDate >= dateStart && p.BusinessDate < dateEnd)
                .ToList();
            // Grouping runs in memory after the query. For the pre-range call the date key is
            // fixed at DateTime.MinValue, so all earlier days collapse into one sum per account
            // and currency. The range call groups by calendar day, so entries at different times
            // of one day merge and match the layout rows.
            return rows
                .GroupBy(p => new { p.Caid, p.Cid, BusinessDate = isIni ? DateTime.MinValue : p.BusinessDate.Date })
                .Select(g => new CashierFundDailyReportDto
                {
                    Caid = g.Key.Caid,
                    Cid = g.Key.Cid,
                    BusinessDate = g.Key.BusinessDate,
                    TotalJ = g.Sum(p => p.BorrowTotalY),
                    TotalD = g.Sum(p => p.LoanTotalY)
                }).ToList();
        }
    }
}
