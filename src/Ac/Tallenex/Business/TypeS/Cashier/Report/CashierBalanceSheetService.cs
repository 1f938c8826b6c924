/*
 * Builds a cash and bank balance report for each cashier account and Cid, with opening balance,
 * period debit and credit, and closing balance, in both the plain and the Y-suffixed amounts.
 * GetList loads the matching accounts and stores them in instance fields, together with the
 * parameters and a comma-joined id list. DataProcessing then reads those fields, runs the SQL
 * helpers and merges their rows. The opening balance is the init amount plus journal debits minus
 * journal credits dated before DateStart. The period totals come from journal rows dated from
 * DateStart to DateEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using Models;
using SqlSugar;
using Ac.IBusiness.Cashier.Report;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using static System.DbManger;
using Ac.Model.Cashier;

namespace Tallenex.Business.TypeS.Cashier.Report
{
    /// <summary>
    /// 现金银行余额表服务
    /// </summary>
	public class CashierBalanceSheetService : ICashierBalanceSheetService
    {
        /// <summary>
        /// Holds the account rows from GetList, which DataProcessing later replaces with one row
        /// per account and Cid.
        /// </summary>
        List<CashierBalanceSheetDto> result;
        /// <summary>
        /// GetList sets this and the SQL helpers read it, so the helpers rely on GetList having run
        /// first.
        /// </summary>
        CashierBalanceSheetQueryParams requestParameters;
        /// <summary>
        /// Holds the comma-joined account ids that are written straight into the IN clauses of both
        /// SQL helpers.
        /// </summary>
        string cidstr;

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<CashierBalanceSheetDto> GetList(CashierBalanceSheetQueryParams par)
        {
            requestParameters = par;
            #region 查询基础数据
            // An empty Caids array applies no id filter, and -1 for AccountType or AccountState
            // skips that filter. An AccountState of 1 selects stopped accounts, and any other
            // value selects accounts that are not stopped.
            result = BizDb.Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db>((p, p1) => p.Aid == p1.Id)
                .WhereIF(par.Caids.Length > 0, p => par.Caids.Contains(p.Id))
                .WhereIF(par.AccountType != -1, p => p.AccountType == par.AccountType)
                .WhereIF(par.AccountState != -1, p => p.IsStop == (par.AccountState == 1 ? true : false))
                .Select((p, p1) => new CashierBalanceSheetDto()
                {
                    Caid = p.Id,
                    UserCode = p.UserCode,
                    FullName = p.FullName,
                    AUserCode = p1.UserCode,
                    AFullName = p1.FullName,
                    UpperTotal = p.UpperTotal,
                    LowerTotal = p.LowerTotal
                }).ToList();

            // Returning here also keeps cidstr from being empty, which would leave an invalid IN
            // () list in the later SQL.
            if (!result.Any()) { return new List<CashierBalanceSheetDto>(); }
            // For example, ids 3 and 7 give "3,7".
            cidstr = string.Join(",", result.Select(p => p.Caid).ToArray());
            #endregion

            ///数据处理
            DataProcessing();
            ///返回数据
            return result.OrderBy(p => p.UserCode).ThenBy(p => p.Cid).ToList();
        }


        /// <summary>
        /// 数据处理,分别处理所有期初的数据和在本期区间内提取的数据
        /// </summary>
        /// <returns></returns>
        private void DataProcessing()
        {
            // 获取所有现金账户的 期初
            var f = GetCashierInitData();

            //// 提取现金账户开始日期之前的所有数据
            var inClist = GetCashierBillData(true);

            //// 两个数据合并
            var ff = f.Union(inClist).GroupBy(p => new { p.Caid, p.Cid })
            .Select(group => new CashierBalanceSheetDto()
            {
                Caid = group.Key.Caid,
                Cid = group.Key.Cid,
                IniTotal = group.Sum(p => (p.IniTotal + p.JTotal - p.DTotal)),
                IniTotalY = group.Sum(p => (p.IniTotalY + p.JTotalY - p.DTotalY))
            }).ToList();
            //// 提取开始以后的数据
            var endbcDtoesDetial = GetCashierBillData(false);
            // Rows from the first merge carry only opening amounts, and in-period rows carry only
            // debit and credit sums, so summing each column per Caid and Cid puts both on one row.
            // For example, init 100 plus an earlier debit of 30 and credit of 10 gives IniTotal
            // 120, and in-period debit 50 and credit 20 then give EndTotal 150 in the join below.
            List<CashierBalanceSheetDto> l = ff.Union(endbcDtoesDetial).GroupBy(p => new { p.Caid, p.Cid })
             .Select(group => new CashierBalanceSheetDto()
             {
                 Caid = group.Key.Caid,
                 Cid = group.Key.Cid,
                 IniTotal = group.Sum(p => (p.IniTotal)),
                 IniTotalY = group.Sum(p => (p.IniTotalY)),
                 JTotal = group.Sum(p => (p.JTotal)),
                 JTotalY = group.Sum(p => (p.JTotalY)),
                 DTotal = group.Sum(p => (p.DTotal)),
                 DTotalY = group.Sum(p => (p.DTotalY))
             }).ToList();
            // 计算并得出返回结果
            result =
                result.Join(l, m => m.Caid, p => p.Caid, (m, p) => new CashierBalanceSheetDto()
                {
                    Caid = m.Caid,
                    UserCode = m.UserCode,
                    FullName = m.FullName,
                    AFullName = m.AFullName,
                    AUserCode = m.AUserCode,
                    UpperTotal = m.UpperTotal,
                    LowerTotal = m.LowerTotal,
                    Cid = p.Cid,
                    IniTotal = p.IniTotal,
                    IniTotalY = p.IniTotalY,
                    JTotal = p.JTotal,
                    JTotalY = p.JTotalY,
                    DTotal = p.DTotal,
                    DTotalY = p.DTotalY,
                    EndTotal = p.IniTotal + p.JTotal - p.DTotal,
                    EndTotalY = p.IniTotalY + p.JTotalY - p.DTotalY,
                }).ToList();

        }

        /// <summary>
        /// 获取现金账户期初
        /// </summary>
        /// <returns></returns>
        private List<CashierBalanceSheetDto> GetCashierInitData()
        {
            // Cid is written into the SQL text only when it is not -1. Unlike the journal query,
            // this query has no Sid condition.
            string[] sqlArry = new[]
            {
                "SELECT Caid ,Cid , SUM(IniTotal) AS IniTotal, SUM(IniTotalY) AS IniTotalY  FROM Ac_Bas_Cashier_Account_Init  WHERE ",
                string.Format("Caid IN ({0})", cidstr),
                requestParameters.Cid != -1 ? string.Format(" AND Cid = {0}", requestParameters.Cid) : string.Empty,
                "GROUP BY Caid ,Cid "
            };
            // Passes null for parameters because every value is already in the SQL text.
            return Ado.SqlQuery<CashierBalanceSheetDto>(string.Join(" ", sqlArry), null);
        }

        /// <summary>
        /// 查询的现金账单数据，是否是期初
        /// </summary>
        /// <param name="isIni"></param>
        /// <returns></returns>
        private List<CashierBalanceSheetDto> GetCashierBillData(bool isIni)
        {
            // Borrow sums map to the J fields, which DataProcessing adds, and loan sums map to the
            // D fields, which it subtracts.
            string selectsql = string.Format(
                " a.Caid, a.Cid, SUM(a.BorrowTotal) as  JTotal ,SUM(a.BorrowTotalY) as  JTotalY , SUM(a.LoanTotal) as DTotal , SUM(a.LoanTotalY) as DTotalY ");

            var wheresql = new StringBuilder(2048);
            // Sid is bound as a parameter, while the account ids are inlined from cidstr.
            wheresql.Append(string.Format(" a.Sid = @Sid AND Caid IN ({0})", cidstr));
            wheresql.AppendIf(requestParameters.Cid != -1, " AND a.Cid = @Cid");
            // When isIni is true, only rows strictly before DateStart are taken for the opening
            // balance. Otherwise both ends of the period are inclusive.
            wheresql.AppendIf(isIni, " AND a.BusinessDate < @DateStart");
            wheresql.AppendIf(!isIni, " AND a.BusinessDate >= @DateStart AND a.BusinessDate <= @DateEnd ");

            var sqlTxt = string.Format("SELECT {0} FROM dbo.Ac_Bill_Cashier_Journal a  WHERE {1} GROUP BY a.Caid ,a.Cid", selectsql, wheresql);
            // The property names match the @Sid, @DateStart, @DateEnd and @Cid placeholders. Cid
            // is supplied even when its clause is absent.
            var pars = new
            {
                Sid = requestParameters.Sid,
                DateStart = requestParameters.DateStart.Format("yyyy-MM-dd"),
                DateEnd = requestParameters.DateEnd.Format("yyyy-MM-dd"),
                Cid = requestParameters.Cid
            };
            // Returns one summed row per Caid and Cid pair.
            return Ado.SqlQuery<CashierBalanceSheetDto>(sqlTxt, pars);
        }
    }
}
