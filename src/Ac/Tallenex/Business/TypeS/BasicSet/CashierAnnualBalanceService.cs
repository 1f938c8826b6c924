/*
 * Carries the cashier books into a new year. PreProcessing works out the period dates, builds new
 * account opening rows from the stored openings plus journal movement, and builds bank
 * reconciliation opening rows and unchecked items from the statement and journal, all held in this
 * instance's lists. Processing then empties the opening tables, deletes journal and statement rows
 * up to the computed end date, moves the cashier period flags and inserts the lists. PreProcessing
 * must run before Processing on the same instance, because Processing reads par, _par and the
 * lists that PreProcessing fills.
 */
using Flee.PublicTypes;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Model.Cashier;
using Ac.Model.QueryParams.BaseInfo;
using Ac.Core.Cache;
using Ac.Model.Cashier.Bill;

namespace Tallenex.Business.TypeS.BasicSet
{
    /// <summary>
    /// 出纳：年终结转业务
    /// </summary>
    public partial class CashierAnnualBalanceService
    {
        /// <summary>
        /// Dates and flags that ParameterProcess works out for one carry-forward. Which members are
        /// set depends on the case: UpYearDateEnd is filled only when the chosen year differs from
        /// the period year, and CurrentYearDateStart stays unset in the first month of a later
        /// year.
        /// </summary>
        public class CashierPar
        {
            /// <summary>
            /// 启用日期
            /// </summary>
            public DateTime EnableDate { get; set; }

            /// <summary>
            /// 当前年度开始日期
            /// </summary>
            public DateTime CurrentYearDateStart { get; set; }

            /// <summary>
            /// 当前期间结束日期
            /// </summary>
            public DateTime DateEnd { get; set; }

            /// <summary>
            /// 上年度结束日期
            /// </summary>
            public DateTime UpYearDateEnd { get; set; }

            /// <summary>
            /// 是否启用年度和当前年度是否是同一年度
            /// </summary>
            public bool IsSameYear { get; set; }

            /// <summary>
            /// 是否是年初第一个月结转
            /// </summary>
            public bool IsFirstMonth { get; set; }
        }
        /// <summary>
        /// Set by ParameterProcess and read by BookProcessing, BankProcessing and Processing, so it
        /// is null until PreProcessing has run.
        /// </summary>
        private CashierPar par;
        /// <summary>
        /// New account opening rows built by BookProcessing. BankProcessing also reads them for the
        /// book side of each bank row, and Processing inserts them.
        /// </summary>
        List<Ac_Bas_Cashier_Account_Init_Db> bookIniList = new List<Ac_Bas_Cashier_Account_Init_Db>();
        /// <summary>
        /// One bank opening row per set, account and currency key, built by BankProcessing and
        /// inserted by Processing.
        /// </summary>
        List<Ac_Bas_Cashier_Bank_Init_Db> bankIniIndexList = new List<Ac_Bas_Cashier_Bank_Init_Db>();
        /// <summary>
        /// Unchecked statement and journal rows turned into opening items by BankProcessing and
        /// inserted by Processing.
        /// </summary>
        List<Ac_Bas_Cashier_Bank_Init_Item_Db> bankIniItemList = new List<Ac_Bas_Cashier_Bank_Init_Item_Db>();
        /// <summary>
        /// Taken once when the instance is created, so every row inserted by one instance carries
        /// the same CreateDate.
        /// </summary>
        DateTime createDate = DateTime.Now;

        /// <summary>
        /// The caller's year and month, kept so Processing can pass them to its SQL.
        /// </summary>
        AnnualValanceParsms _par;

        /// <summary>
        /// The order matters: BookProcessing needs the dates that ParameterProcess sets, and
        /// BankProcessing reads the bookIniList that BookProcessing fills. Nothing is written to
        /// the database here; the results are held for Processing.
        /// </summary>
        public bool PreProcessing(AnnualValanceParsms par)
        {
            _par = par;
            ParameterProcess(par);          //参数处理
            BookProcessing();               //账户处理
            BankProcessing();               //银行账户处理

            return true;
        }

        /// <summary>
        /// Writes what PreProcessing built. The clearing SQL runs before the inserts so that the
        /// truncates do not remove the new rows.
        /// </summary>
        public void Processing()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(4000);
            // Empties both opening tables and keeps only the items with check state 0. Deletes
            // journal and statement rows dated on or before the end date, points the cashier
            // period at the chosen year and month, and clears the month-end flag of every earlier
            // month in that year and of all earlier years.
            sb.Append(@" TRUNCATE TABLE Ac_Bas_Cashier_Account_Init
                        TRUNCATE TABLE Ac_Bas_Cashier_Bank_Init 
                        DELETE Ac_Bas_Cashier_Bank_Init_Item WHERE AccountCheckState != 0 

                        DELETE FROM Ac_Bill_Cashier_Journal WHERE BusinessDate <= @EndDate
                        DELETE FROM Ac_Bill_Cashier_Account WHERE BusinessDate <= @EndDate 

                        UPDATE Ac_Bas_Cashier_Period SET PeriodId = ( SELECT ID FROM Ac_Bas_Period WHERE FYear = @SelectYear AND FMonth = @SelectMonth )
                        UPDATE Ac_Bas_Period SET IsMonthEndCashier = 0 WHERE (FYear = @SelectYear AND  FMonth < @SelectMonth) OR FYear <= @SelectYear - 1 ");

            // The current-period flag only moves forward. With a cached 2023/12 and a chosen
            // 2024/1 the year test holds and the flag moves to 2024/1. With a cached 2024/3 and a
            // chosen 2024/1 neither test holds and the flag stays.
            var currentCashierPeriod = CacheCashierCurrentPeriod.GetData(2);
            if (currentCashierPeriod.FYear < _par.CashierYear || (currentCashierPeriod.FYear == _par.CashierYear && currentCashierPeriod.FMonth < _par.CashierMonth))
            {
                sb.AppendLine(@" UPDATE Ac_Bas_Period SET IsCurrentCashier = 0 WHERE IsCurrentCashier = 1
                    UPDATE Ac_Bas_Period SET IsCurrentCashier = 1 WHERE FYear = @SelectYear AND FMonth = @SelectMonth");
            }

            // The end date comes from the dates ParameterProcess worked out; the year and month
            // come straight from the caller's parameters.
            DbManger.Ado.ExecuteCommand(sb.ToString(), new { EndDate = par.DateEnd, SelectYear = _par.CashierYear, SelectMonth = _par.CashierMonth });

            DbManger.InsertableList(bookIniList);
            DbManger.InsertableList(bankIniIndexList);
            DbManger.InsertableList(bankIniItemList);
        }

        /// <summary>
        /// 账户科目年终普通默认值处理
        /// </summary>
        private bool BookProcessing()
        {
            // The stored opening rows of set 2 are the base. Each list below adds movement to
            // their values for one group of fields and leaves its rows' other fields as the
            // initializer leaves them.
            List<Ac_Bas_Cashier_Account_Init_Db> bookIniList1 = DbManger.GetList<Ac_Bas_Cashier_Account_Init_Db>(p => p.Sid == 2);  //年初余额
            //年度累计：按照入账日计算
            List<Ac_Bas_Cashier_Account_Init_Db> bookIniList2 = new List<Ac_Bas_Cashier_Account_Init_Db>();
            //年度累计借方、贷方金额：按照入账日计算
            List<Ac_Bas_Cashier_Account_Init_Db> bookIniList3 = new List<Ac_Bas_Cashier_Account_Init_Db>();
            //期初余额
            List<Ac_Bas_Cashier_Account_Init_Db> bookIniList4 = new List<Ac_Bas_Cashier_Account_Init_Db>();
            //ENTAC4.0默认值处理逻辑如下：

            //年度累计==全部的单据（原币金额）入账日求和
            //年度累计借方金额==全部的单据（原币金额）入账日的借方求和
            //年度累计贷方金额==全部的单据（原币金额）入账日的贷方求和
            //期初余额==全部的单据（原币金额）入账日求和

            if (par.IsSameYear)          //当前年度和启用年度相同
            {
                // In the enabling year the stored year totals are carried over as they are, with
                // no journal movement added.
                bookIniList2 = bookIniList1.Select(p => new Ac_Bas_Cashier_Account_Init_Db { Sid = p.Sid, Caid = p.Caid, Cid = p.Cid, YearTotal = p.YearTotal, YearTotalY = p.YearTotalY }).ToList();
            }
            else
            {
                List<Ac_Bill_Cashier_Journal_Db> journalList = GetBookData(par.EnableDate, par.UpYearDateEnd);
                // Concat keeps rows that are equal in every field before grouping. The year total
                // is the stored opening value plus the net journal movement (debit minus credit)
                // from the enable date to the end of the previous year.
                bookIniList2 = bookIniList1.Select(p => new { p.Sid, p.Caid, p.Cid, p.YearTotal, p.YearTotalY })
                    .Concat(journalList.Select(p => new { p.Sid, p.Caid, p.Cid, YearTotal = p.BorrowTotal - p.LoanTotal, YearTotalY = p.BorrowTotalY - p.LoanTotalY }))
                    .GroupBy(p => new { p.Sid, p.Caid, p.Cid })
                    .Select(p => new Ac_Bas_Cashier_Account_Init_Db
                    {
                        Sid = p.Key.Sid,
                        Caid = p.Key.Caid,
                        Cid = p.Key.Cid,
                        YearTotal = p.Sum(x => x.YearTotal),
                        YearTotalY = p.Sum(x => x.YearTotalY),
                    }).ToList();
            }

            // Year debit and credit in the enabling year: the stored values plus all journal debit
            // and credit from the enable date to the end date.
            if (par.IsSameYear)          //启用年度和当前年度是同一年度
            {
                List<Ac_Bill_Cashier_Journal_Db> journalList = GetBookData(par.EnableDate, par.DateEnd);

                // For example, a stored YearBorrow of 500 and a journal debit of 200 for the same
                // key give 700.
                bookIniList3 = bookIniList1.Select(p => new { p.Sid, p.Caid, p.Cid, p.YearBorrow, p.YearBorrowY, p.YearLoan, p.YearLoanY })
                    .Concat(journalList.Select(p => new { p.Sid, p.Caid, p.Cid, YearBorrow = p.BorrowTotal, YearBorrowY = p.BorrowTotalY, YearLoan = p.LoanTotal, YearLoanY = p.LoanTotalY }))
                    .GroupBy(p => new { p.Sid, p.Caid, p.Cid })
                    .Select(p => new Ac_Bas_Cashier_Account_Init_Db
                    {
                        Sid = p.Key.Sid,
                        Caid = p.Key.Caid,
                        Cid = p.Key.Cid,
                        YearBorrow = p.Sum(x => x.YearBorrow),
                        YearBorrowY = p.Sum(x => x.YearBorrowY),
                        YearLoan = p.Sum(x => x.YearLoan),
                        YearLoanY = p.Sum(x => x.YearLoanY)
                    }).ToList();
                // The opening balance is the stored value plus the net journal movement up to the
                // end date. For example, a stored IniTotal of 1000 with a debit of 300 and a
                // credit of 100 gives 1200.
                bookIniList4 = bookIniList1.Select(p => new { p.Sid, p.Caid, p.Cid, p.IniTotal, p.IniTotalY })
                    .Concat(journalList.Select(p => new { p.Sid, p.Caid, p.Cid, IniTotal = p.BorrowTotal - p.LoanTotal, IniTotalY = p.BorrowTotalY - p.LoanTotalY }))
                    .GroupBy(p => new { p.Sid, p.Caid, p.Cid })
                    .Select(p => new Ac_Bas_Cashier_Account_Init_Db
                    {
                        Sid = p.Key.Sid,
                        Caid = p.Key.Caid,
                        Cid = p.Key.Cid,
                        IniTotal = p.Sum(x => x.IniTotal),
                        IniTotalY = p.Sum(x => x.IniTotalY),
                    }).ToList();
            }
            else if (!par.IsFirstMonth)
            {
                // In a later year past its first month, year debit and credit are only the journal
                // from the start of the chosen year to the end date, without stored values. In the
                // first month of a later year, no rows give year debit and credit.
                List<Ac_Bill_Cashier_Journal_Db> journalList = GetBookData(par.CurrentYearDateStart, par.DateEnd);
                bookIniList3 = journalList.Select(p => new Ac_Bas_Cashier_Account_Init_Db { Sid = p.Sid, Caid = p.Caid, Cid = p.Cid, YearBorrow = p.BorrowTotal, YearBorrowY = p.BorrowTotalY, YearLoan = p.LoanTotal, YearLoanY = p.LoanTotalY }).ToList();
            }

            // In a later year the opening balance is built the same way as in the enabling year,
            // from the enable date to the end date.
            if (!par.IsSameYear)
            {
                List<Ac_Bill_Cashier_Journal_Db> journalList = GetBookData(par.EnableDate, par.DateEnd);
                bookIniList4 = bookIniList1.Select(p => new { p.Sid, p.Caid, p.Cid, p.IniTotal, p.IniTotalY })
                    .Concat(journalList.Select(p => new { p.Sid, p.Caid, p.Cid, IniTotal = p.BorrowTotal - p.LoanTotal, IniTotalY = p.BorrowTotalY - p.LoanTotalY }))
                    .GroupBy(p => new { p.Sid, p.Caid, p.Cid })
                    .Select(p => new Ac_Bas_Cashier_Account_Init_Db
                    {
                        Sid = p.Key.Sid,
                        Caid = p.Key.Caid,
                        Cid = p.Key.Cid,
                        IniTotal = p.Sum(x => x.IniTotal),
                        IniTotalY = p.Sum(x => x.IniTotalY),
                    }).ToList();
            }

            // Each partial list fills different fields, so grouping by set, account and currency
            // and summing every field joins them into one row per key. A key with YearTotal 100
            // from one list and IniTotal 250 from another gives one row holding both values, and
            // each row gets a new Id.
            bookIniList = bookIniList2.Union(bookIniList3).Union(bookIniList4)
                .GroupBy(p => new { p.Sid, p.Caid, p.Cid })
                .Select(p => new Ac_Bas_Cashier_Account_Init_Db()
                {
                    Id = IdTools.NextId(),
                    CreateDate = createDate,
                    Sid = p.Key.Sid,
                    Caid = p.Key.Caid,
                    Cid = p.Key.Cid,
                    YearTotal = p.Sum(x => x.YearTotal),
                    YearTotalY = p.Sum(x => x.YearTotalY),
                    YearBorrow = p.Sum(x => x.YearBorrow),
                    YearBorrowY = p.Sum(x => x.YearBorrowY),
                    YearLoan = p.Sum(x => x.YearLoan),
                    YearLoanY = p.Sum(x => x.YearLoanY),
                    IniTotal = p.Sum(x => x.IniTotal),
                    IniTotalY = p.Sum(x => x.IniTotalY),
                }).ToList();

            bookIniList1 = null;
            bookIniList2 = null;
            bookIniList3 = null;
            bookIniList4 = null;

            return true;
        }


        /// <summary>
        /// 参数处理
        /// </summary>
        /// <param name="annualPar"></param>
        private void ParameterProcess(AnnualValanceParsms annualPar)
        {
            // The period cached under 2 supplies the year and the enable date that every later
            // date is measured from.
            var periodPar = CacheCashierPeriod.GetData(2);
            // Guards against a missing cashier period, whose fields are read next.
            CustomError.Check(periodPar == null, "出纳当前期间为空,不能结存！");
            par = new CashierPar()
            {
                IsSameYear = periodPar.FYear == annualPar.CashierYear,          //启用年度和结存年度是否是同一年度,需要提取度初月到结存的 所有期初余额
                IsFirstMonth = annualPar.CashierMonth == 1,                   //是否是年初第一个月
                EnableDate = periodPar.FbeginData
            };
            // In a later year's first month, CurrentYearDateStart is not set and DateEnd is the previous year's end.
            if (par.IsSameYear || !par.IsFirstMonth)
            {
                // Loads January and the month before the chosen month of the chosen year, ordered
                // by month. For month 5 that is months 1 and 4; for months 1 and 2 only January
                // matches, so the list has one row.
                List<Ac_Bas_Period_Db> periodList = DbManger.GetList<Ac_Bas_Period_Db>(p => p.FYear == annualPar.CashierYear && (p.FMonth == 1 || p.FMonth == annualPar.CashierMonth - 1)).OrderBy(p => p.FMonth).ToList();
                // In the enabling year the year start is the enable date; otherwise it is the
                // begin date of January.
                par.CurrentYearDateStart = par.IsSameYear ? periodPar.FbeginData : periodList[0].FbeginData;
                // With two rows the end date is the end of the month before the chosen one, such
                // as the end of April for month 5. With one row it is the end of January.
                par.DateEnd = periodList.Count == 1 ? periodList[0].FEndData : periodList[1].FEndData;    //当前结存月份的那个月份的最后一天
            }
            if (!par.IsSameYear)
            {
                // End of December of the year before the chosen year; the journal up to this date
                // feeds the year totals in BookProcessing.
                par.UpYearDateEnd = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.FYear == annualPar.CashierYear - 1 && p.FMonth == 12).FEndData;
                // In the first month of a later year no month of that year has passed, so the end
                // date falls back to the end of the previous year.
                if (par.IsFirstMonth)
                    par.DateEnd = par.UpYearDateEnd;
            }
        }

        /// <summary>
        /// 日记账发生额: the journal's debit and credit totals of each set, account and currency with
        /// a business date in the range.
        /// </summary>
        private List<Ac_Bill_Cashier_Journal_Db> GetBookData(DateTime dateStart, DateTime dateEnd)
        {
            // Both ends are inclusive, so a row dated on the end date counts. Each result row
            // holds only the key and the four summed amounts.
            return DbManger.Ado.SqlQuery<Ac_Bill_Cashier_Journal_Db>(@"SELECT Sid, Caid, Cid, SUM(BorrowTotal) AS BorrowTotal, SUM(LoanTotal) AS LoanTotal,
                SUM(BorrowTotalY) AS BorrowTotalY, SUM(LoanTotalY) AS LoanTotalY
                FROM Ac_Bill_Cashier_Journal WHERE BusinessDate >= @DateStart AND BusinessDate <= @DateEnd GROUP BY Sid, Caid, Cid",
                new { DateStart = dateStart, DateEnd = dateEnd });
        }

        /// <summary>
        /// 银行账户年终处理: the bank statement and journal rows up to DateEnd are deleted by
        /// Processing, so the statement's movement goes into the bank's opening balance, and the rows
        /// still unchecked become the year's opening items (statement rows as the bank's items,
        /// journal rows as the journal's). The opening table is rebuilt from the book opening
        /// balance, the bank opening balance and the unchecked items, as the reconciliation
        /// opening page reads it.
        /// </summary>
        private bool BankProcessing()
        {
            // Stored bank opening rows of set 2, the base that the statement movement is added to.
            var bankIniList = DbManger.GetList<Ac_Bas_Cashier_Bank_Init_Db>(p => p.Sid == 2);
            // Statement totals per key up to the end date, whether checked or not, since
            // Processing deletes all of those rows.
            var statementTotals = DbManger.Ado.SqlQuery<Ac_Bill_Cashier_Account_Db>(@"SELECT Sid, Caid, Cid, SUM(BorrowTotal) AS BorrowTotal, SUM(LoanTotal) AS LoanTotal,
                SUM(BorrowTotalY) AS BorrowTotalY, SUM(LoanTotalY) AS LoanTotalY
                FROM Ac_Bill_Cashier_Account WHERE BusinessDate <= @DateEnd GROUP BY Sid, Caid, Cid", new { DateEnd = par.DateEnd });

            // Only unchecked rows up to the end date are carried over as items; checked rows go
            // with the deleted statement and journal rows.
            var statements = DbManger.GetList<Ac_Bill_Cashier_Account_Db>(p => p.BusinessDate <= par.DateEnd && p.AccountCheckState == (int)AccountCheckState.Uncheck);
            var journals = DbManger.GetList<Ac_Bill_Cashier_Journal_Db>(p => p.BusinessDate <= par.DateEnd && p.AccountCheckState == (int)AccountCheckState.Uncheck);
            // A null comment or settlement number becomes an empty string. Statement items take
            // their business date as the settlement date, while journal items use their business
            // date only when their own settlement date is null.
            bankIniItemList = statements.Select(p => new Ac_Bas_Cashier_Bank_Init_Item_Db
            {
                Id = IdTools.NextId(),
                CreateDate = createDate,
                Sid = p.Sid,
                Caid = p.Caid,
                Cid = p.Cid,
                Rate = p.Rate,
                DataType = (int)CashierBankInitDataType.Bank,
                BusinessDate = p.BusinessDate,
                SettlementDate = p.BusinessDate,
                Comment = p.Comment ?? string.Empty,
                Eid = p.Eid,
                SettlementType = p.SettlementType,
                SettlementNo = p.SettlementNo ?? string.Empty,
                BorrowTotal = p.BorrowTotal,
                BorrowTotalY = p.BorrowTotalY,
                LoanTotal = p.LoanTotal,
                LoanTotalY = p.LoanTotalY,
                AccountCheckState = (int)AccountCheckState.Uncheck
            }).Concat(journals.Select(p => new Ac_Bas_Cashier_Bank_Init_Item_Db
            {
                Id = IdTools.NextId(),
                CreateDate = createDate,
                Sid = p.Sid,
                Caid = p.Caid,
                Cid = p.Cid,
                Rate = p.Rate,
                DataType = (int)CashierBankInitDataType.Journal,
                BusinessDate = p.BusinessDate,
                SettlementDate = p.SettlementDate ?? p.BusinessDate,
                Comment = p.Remark ?? string.Empty,
                Eid = p.Eid,
                SettlementType = p.SettlementType,
                SettlementNo = p.SettlementNo ?? string.Empty,
                BorrowTotal = p.BorrowTotal,
                BorrowTotalY = p.BorrowTotalY,
                LoanTotal = p.LoanTotal,
                LoanTotalY = p.LoanTotalY,
                AccountCheckState = (int)AccountCheckState.Uncheck
            })).ToList();

            // The unchecked items that Processing keeps stand beside the new ones.
            var items = DbManger.GetList<Ac_Bas_Cashier_Bank_Init_Item_Db>(p => p.AccountCheckState == (int)AccountCheckState.Uncheck).Concat(bankIniItemList).ToList();
            // Keys are collected from the stored bank rows, statement totals, items and book
            // openings. Anonymous types compare by value, so Union keeps each key once, and a key
            // found in any source gets a row.
            var keys = bankIniList.Select(p => new { p.Sid, p.Caid, p.Cid })
                .Union(statementTotals.Select(p => new { p.Sid, p.Caid, p.Cid }))
                .Union(items.Select(p => new { p.Sid, p.Caid, p.Cid }))
                .Union(bookIniList.Select(p => new { p.Sid, p.Caid, p.Cid }))
                .ToList();
            bankIniIndexList = keys.Select(k =>
            {
                // Each source is filtered by key; a source without the key gives an empty list, so
                // its sums are zero.
                var old = bankIniList.Where(p => p.Sid == k.Sid && p.Caid == k.Caid && p.Cid == k.Cid).ToList();
                var statement = statementTotals.Where(p => p.Sid == k.Sid && p.Caid == k.Caid && p.Cid == k.Cid).ToList();
                var bankItems = items.Where(p => p.Sid == k.Sid && p.Caid == k.Caid && p.Cid == k.Cid && p.DataType == (int)CashierBankInitDataType.Bank).ToList();
                var journalItems = items.Where(p => p.Sid == k.Sid && p.Caid == k.Caid && p.Cid == k.Cid && p.DataType == (int)CashierBankInitDataType.Journal).ToList();
                var book = bookIniList.Where(p => p.Sid == k.Sid && p.Caid == k.Caid && p.Cid == k.Cid).ToList();
                var row = new Ac_Bas_Cashier_Bank_Init_Db
                {
                    Id = IdTools.NextId(),
                    CreateDate = createDate,
                    Sid = k.Sid,
                    Caid = k.Caid,
                    Cid = k.Cid,
                    Rate = old.Select(p => p.Rate).FirstOrDefault(),
                    BankIniTotal = old.Sum(p => p.BankIniTotal) + statement.Sum(p => p.LoanTotal - p.BorrowTotal),
                    BankIniTotalY = old.Sum(p => p.BankIniTotalY) + statement.Sum(p => p.LoanTotalY - p.BorrowTotalY),
                    // 银行已收企业未收 adds to the book, 银行已付企业未付 takes off.
                    EnterpriseBorrowTotal = bankItems.Sum(p => p.LoanTotal),
                    EnterpriseBorrowTotalY = bankItems.Sum(p => p.LoanTotalY),
                    EnterpriseLoanTotal = bankItems.Sum(p => p.BorrowTotal),
                    EnterpriseLoanTotalY = bankItems.Sum(p => p.BorrowTotalY),
                    // 企业已收银行未收 adds to the bank, 企业已付银行未付 takes off.
                    BankBorrowTotal = journalItems.Sum(p => p.BorrowTotal),
                    BankBorrowTotalY = journalItems.Sum(p => p.BorrowTotalY),
                    BankLoanTotal = journalItems.Sum(p => p.LoanTotal),
                    BankLoanTotalY = journalItems.Sum(p => p.LoanTotalY)
                };
                // Adjusted book balance: an opening of 1200 with bank-side items of 50 credit and
                // 20 debit gives 1200 + 50 - 20 = 1230.
                row.EnterpriseAdjustTotal = book.Sum(p => p.IniTotal) + row.EnterpriseBorrowTotal - row.EnterpriseLoanTotal;
                row.EnterpriseAdjustTotalY = book.Sum(p => p.IniTotalY) + row.EnterpriseBorrowTotalY - row.EnterpriseLoanTotalY;
                // Adjusted bank balance: a BankIniTotal of 1200 with journal items of 40 debit and
                // 10 credit gives 1200 + 40 - 10 = 1230.
                row.BankAdjustTotal = row.BankIniTotal + row.BankBorrowTotal - row.BankLoanTotal;
                row.BankAdjustTotalY = row.BankIniTotalY + row.BankBorrowTotalY - row.BankLoanTotalY;
                return row;
            }).ToList();
            return true;
        }
    }
}
