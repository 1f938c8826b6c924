/*
 * Builds a bank balance reconciliation table for cashier bank accounts. GetList loads the selected
 * accounts and keeps their ids in caidArray, which every SQL helper turns into named parameters
 * through QueryParameters. DataProcessing then fetches book and bank balances and their
 * outstanding-item adjustments and left-joins them onto each account by Caid. The adjusted book
 * total minus the adjusted bank total gives DifferenceTotal, which can also filter the output. All
 * state lives in instance fields, so GetList must run first, and a concurrent call on the same
 * instance would overwrite them.
 */
using Ac.IBusiness.Cashier.Report;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.Cashier;
using static System.DbManger;
namespace Tallenex.Business.TypeS.Cashier.Report
{
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class BankBalanceTablelService : IBankBalanceTablelService
    {
        /// <summary>
        /// Holds the account rows from GetList; DataProcessing replaces it with new rows that carry
        /// the joined totals.
        /// </summary>
        private List<BankBalanceTableDto> result;
        private BankBalanceTablelQueryParams requestParameters;
        /// <summary>
        /// Ids of the rows in result. It is never empty when the SQL helpers run, because GetList
        /// returns early on no accounts, so the generated IN list always has at least one entry.
        /// </summary>
        private long[] caidArray;

        public List<BankBalanceTableDto> GetList(BankBalanceTablelQueryParams par)
        {
            this.requestParameters = par;
            //获取单位信息
            this.result = BizDb.Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db>((p, p1) => p.Aid == p1.Id && p.AccountType == 1)//关联银行账户表
                      .WhereIF(par.Caids.Length > 0, p => par.Caids.Contains(p.Id))//单位
                      .WhereIF(par.AccountState != -1, p => p.IsStop == (par.AccountState == 1 ? true : false))//银行状态
                       .Select((p, p1) => new BankBalanceTableDto
                       {
                           Caid = p.Id,
                           UserCode = p.UserCode,
                           FullName = p.FullName,
                           AccountType = p.AccountType,
                           BankAccount = p.BankAccount,
                           BankName = p.BankName,
                           AFullName = p1.FullName
                       }).ToList();
            // Returning here skips every SQL query and leaves caidArray unset.
            if (!this.result.Any())
            {
                return new List<BankBalanceTableDto>();
            }
            this.caidArray = this.result.Select(p => p.Caid).ToArray();
            DataProcessing();

            // With the flag set, fully reconciled accounts (difference exactly zero) are dropped
            // from the output.
            if (requestParameters.IsShowDifferenceTotalAccount)
            {
                return this.result.Where(p => p.DifferenceTotal != 0).ToList();
            }
            else
            {
                return result;
            }
        }

        private void DataProcessing()
        {
            // Each of the four lists has at most one row per Caid, grouped in SQL or by GroupBy.
            // The left joins therefore never multiply an account's row.
            var journal = GetJournalData();
            var journalAdjust = GetJournalAdjustData();
            var bank = GetBankData();
            // Final totals are BookTotalAdjust = book + book adjustment, BankTotalAdjust = bank +
            // bank adjustment, and their difference. For example, book 1000 with adjustment 200
            // and bank 1100 with adjustment 100 give 1200 - 1200 = 0.
            var bankAdjust = GetBankAdjustData();
            // Each GroupJoin plus SelectMany pair is one left join. A missing match becomes a new
            // empty DTO, so its totals keep their defaults. Each pair wraps the previous row two
            // anonymous levels deeper, which is why the original account sits at a.a.a.a.a.a.a.m
            // after four joins.
            this.result = this.result.GroupJoin(//左连接第一步，银行日记账无正负，作废的单据没有算进去
                           journal,
                           m => m.Caid,
                           a => a.Caid,
                           (m, temp) => new { m, temp })
                        .SelectMany(
                           a => a.temp.DefaultIfEmpty(new BankBalanceTableDto()),
                           (a, journal) => new { a, journal })
                        .GroupJoin(
                            journalAdjust,
                            a => a.a.m.Caid,
                            b => b.Caid,
                            (a, temp1) => new { a, temp1 })
                        .SelectMany(
                            a => a.temp1.DefaultIfEmpty(new BankBalanceTableDto()),
                            (a, Journal1) => new { a, Journal1 })
                        .GroupJoin(//左连接第二步，编辑的单据以负数显示，作废的单据没有算进去
                            bank,
                            a => a.a.a.a.m.Caid,
                            c => c.Caid,
                            (a, temp2) => new { a, temp2 })
                        .SelectMany(
                            a => a.temp2.DefaultIfEmpty(new BankBalanceTableDto()),
                            (a, bank) => new { a, bank })
                        .GroupJoin(
                            bankAdjust,
                            a => a.a.a.a.a.a.m.Caid,
                            d => d.Caid,
                            (a, temp3) => new { a, temp3 })
                        .SelectMany(
                            a => a.temp3.DefaultIfEmpty(new BankBalanceTableDto()),
                            (a, Bank1) => new BankBalanceTableDto
                            {
                                Caid = a.a.a.a.a.a.a.m.Caid,
                                UserCode = a.a.a.a.a.a.a.m.UserCode,
                                FullName = a.a.a.a.a.a.a.m.FullName,
                                AccountType = a.a.a.a.a.a.a.m.AccountType,
                                BankAccount = a.a.a.a.a.a.a.m.BankAccount,
                                BankName = a.a.a.a.a.a.a.m.BankName,
                                AFullName = a.a.a.a.a.a.a.m.AFullName,
                                BookTotal = a.a.a.a.a.a.journal.BookTotal,
                                BookTotalAdjust = a.a.a.a.a.a.journal.BookTotal + a.a.a.a.Journal1.BookTotalAdjust,
                                BankTotal = a.a.bank.BankTotal,
                                BankTotalAdjust = a.a.bank.BankTotal + Bank1.BankTotalAdjust,
                                DifferenceTotal = (a.a.a.a.a.a.journal.BookTotal + a.a.a.a.Journal1.BookTotalAdjust) - (a.a.bank.BankTotal + Bank1.BankTotalAdjust),
                            }).ToList();
        }

        /// <summary>
        /// 获取调整数据
        /// </summary>
        /// <returns></returns>
        private List<BankBalanceTableDto> GetJournalAdjustData()
        {
            //获取银行对账单银行调整项 
            var bankBillData = GetBankBillData(false); //日记账
            //获取银行对账单账户调整项 
            var bankIniData = GetBankIniData(false); //日记账 
            // Both sources return bank receipts in BankTotal and negated bank payments in
            // DifferenceTotal. Summing the two per Caid nets them: receipts 300 and payments 100
            // give +200 added to the book side.
            var bankTotalOrAdjustData = bankBillData.Union(bankIniData);//union只取不同的值
            return bankTotalOrAdjustData
                .GroupBy(p => new { p.Caid })
                .Select(group => new BankBalanceTableDto
                {
                    Caid = group.Key.Caid,
                    BookTotalAdjust = group.Sum(p => p.BankTotal + p.DifferenceTotal)
                }).ToList();
        }
        /// <summary>
        /// 获取调整数据
        /// </summary>
        /// <returns></returns>
        private List<BankBalanceTableDto> GetBankAdjustData()
        {
            // Mirror of the book adjustment: unchecked journal rows plus opening journal items.
            var journalBillData = GetJournalBillData(false);
            var bankIniData = GetBankIniData(true);
            var journalTotalOrAdjustData = journalBillData.Union(bankIniData);//union只取不同的值
            // BookTotal holds book receipts and DifferenceTotal holds negated book payments. Their
            // sum per Caid is the net amount added to the bank side.
            return journalTotalOrAdjustData
                .GroupBy(p => new { p.Caid })
                .Select(group => new BankBalanceTableDto
                {
                    Caid = group.Key.Caid,
                    BankTotalAdjust = group.Sum(p => p.BookTotal + p.DifferenceTotal)
                }).ToList();
        }

        /// <summary>
        /// The query's parameters: the cut-off date, the currency, and one parameter a listed account.
        /// With Cid 9999 every currency counts in local amounts, else the currency's own amounts (the
        /// Y columns), as the balance table item page reads them.
        /// </summary>
        private Dictionary<string, object> QueryParameters(out string caidIn, out string cidWhere, out string y)
        {
            var pars = new Dictionary<string, object> { { "DateEnd", requestParameters.DateStart }, { "Cid", requestParameters.Cid } };
            // Each id gets its own named parameter, so no id value is written into the SQL text.
            for (int i = 0; i < caidArray.Length; i++)
            {
                pars["Caid" + i] = caidArray[i];
            }
            // Three ids produce "@Caid0,@Caid1,@Caid2", matching the keys added above.
            caidIn = string.Join(",", caidArray.Select((p, i) => "@Caid" + i));
            // Cid 9999 applies no currency filter. Any other value limits rows to that currency
            // and reads the Y amount columns.
            cidWhere = requestParameters.Cid == 9999 ? string.Empty : " AND Cid = @Cid";
            y = requestParameters.Cid == 9999 ? string.Empty : "Y";
            return pars;
        }

        /// <summary>
        /// 企业银行存款出纳余额: the account's opening balance and its journal up to the cut-off date.
        /// </summary>
        private List<BankBalanceTableDto> GetJournalData()
        {
            // Each call builds a fresh dictionary, so parameters added by one query do not reach
            // another.
            var pars = QueryParameters(out string caidIn, out string cidWhere, out string y);
            // UNION ALL keeps duplicate rows, so two equal amounts both count. An account with no
            // rows returns nothing and gets default totals from the left join.
            string sql = $@"SELECT Caid, SUM(Total) AS BookTotal FROM (
                SELECT Caid, IniTotal{y} AS Total FROM Ac_Bas_Cashier_Account_Init WHERE Caid IN ({caidIn}){cidWhere}
                UNION ALL
                SELECT Caid, BorrowTotal{y} - LoanTotal{y} AS Total FROM Ac_Bill_Cashier_Journal WHERE Caid IN ({caidIn}){cidWhere} AND BusinessDate <= @DateEnd
                ) t GROUP BY Caid";
            return Ado.SqlQuery<BankBalanceTableDto>(sql, pars);
        }

        /// <summary>
        /// 银行对账单余额: the bank's opening balance and its statement up to the cut-off date.
        /// </summary>
        private List<BankBalanceTableDto> GetBankData()
        {
            var pars = QueryParameters(out string caidIn, out string cidWhere, out string y);
            // Statement rows use LoanTotal minus BorrowTotal, the opposite sign to the journal
            // query above.
            string sql = $@"SELECT Caid, SUM(Total) AS BankTotal FROM (
                SELECT Caid, BankIniTotal{y} AS Total FROM Ac_Bas_Cashier_Bank_Init WHERE Caid IN ({caidIn}){cidWhere}
                UNION ALL
                SELECT Caid, LoanTotal{y} - BorrowTotal{y} AS Total FROM Ac_Bill_Cashier_Account WHERE Caid IN ({caidIn}){cidWhere} AND BusinessDate <= @DateEnd
                ) t GROUP BY Caid";
            return Ado.SqlQuery<BankBalanceTableDto>(sql, pars);
        }

        /// <summary>
        /// 银行对账单未达项 up to the cut-off date (checked ones with isCheck): the bank's receipts the
        /// book lacks (BankTotal, added) and its payments (DifferenceTotal, taken off).
        /// </summary>
        private List<BankBalanceTableDto> GetBankBillData(bool isCheck)
        {
            var pars = QueryParameters(out string caidIn, out string cidWhere, out string y);
            // With isCheck false only rows whose state equals Uncheck count; with true, only
            // states above it. The enum's integer value is written straight into the SQL text.
            string sql = $@"SELECT Caid, SUM(LoanTotal{y}) AS BankTotal, -SUM(BorrowTotal{y}) AS DifferenceTotal FROM Ac_Bill_Cashier_Account
                WHERE Caid IN ({caidIn}){cidWhere} AND BusinessDate <= @DateEnd AND AccountCheckState {(isCheck ? ">" : "=")} {(int)AccountCheckState.Uncheck} GROUP BY Caid";
            return Ado.SqlQuery<BankBalanceTableDto>(sql, pars);
        }

        /// <summary>
        /// 日记账未达项 up to the cut-off date (checked ones with isCheck): the book's receipts the
        /// bank lacks (BookTotal, added) and its payments (DifferenceTotal, taken off).
        /// </summary>
        private List<BankBalanceTableDto> GetJournalBillData(bool isCheck)
        {
            var pars = QueryParameters(out string caidIn, out string cidWhere, out string y);
            // The check-state filter works as in GetBankBillData, here on journal rows.
            string sql = $@"SELECT Caid, SUM(BorrowTotal{y}) AS BookTotal, -SUM(LoanTotal{y}) AS DifferenceTotal FROM Ac_Bill_Cashier_Journal
                WHERE Caid IN ({caidIn}){cidWhere} AND BusinessDate <= @DateEnd AND AccountCheckState {(isCheck ? ">" : "=")} {(int)AccountCheckState.Uncheck} GROUP BY Caid";
            return Ado.SqlQuery<BankBalanceTableDto>(sql, pars);
        }

        /// <summary>
        /// 年初未达项 settled by the cut-off date: the bank's items (isJournal false) adjust the book
        /// as the statement rows do, the journal's items (isJournal true) adjust the bank as the
        /// journal rows do.
        /// </summary>
        private List<BankBalanceTableDto> GetBankIniData(bool isJournal)
        {
            var pars = QueryParameters(out string caidIn, out string cidWhere, out string y);
            // DataType is added only to this call's dictionary and picks journal or bank opening
            // items.
            pars["DataType"] = (int)(isJournal ? CashierBankInitDataType.Journal : CashierBankInitDataType.Bank);
            // The aliases match what the adjust methods sum. The bank variant fills BankTotal, the
            // journal variant BookTotal, and both put negated payments in DifferenceTotal.
            string totals = isJournal
                ? $"SUM(BorrowTotal{y}) AS BookTotal, -SUM(LoanTotal{y}) AS DifferenceTotal"
                : $"SUM(LoanTotal{y}) AS BankTotal, -SUM(BorrowTotal{y}) AS DifferenceTotal";
            string sql = $@"SELECT Caid, {totals} FROM Ac_Bas_Cashier_Bank_Init_Item
                WHERE Caid IN ({caidIn}){cidWhere} AND DataType = @DataType AND SettlementDate <= @DateEnd GROUP BY Caid";
            return Ado.SqlQuery<BankBalanceTableDto>(sql, pars);
        }
    }
}
