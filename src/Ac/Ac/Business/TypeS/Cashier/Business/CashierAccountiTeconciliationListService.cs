/*
 * Builds a reconciliation list that compares, for each cashier account, the cashier-side balances
 * with the balances of its linked ledger account taken from vouchers. GetList loads the
 * cashier-account and account pairs and stores the request, the rows and comma-joined id lists in
 * instance fields. DataProcessing then runs six aggregate queries, each reading those fields:
 * cashier opening balances, cashier bills before the start date, cashier bills inside the range,
 * and the same three for the accounts. It left-joins them onto the rows by Caid or Aid and derives
 * opening, debit, credit and ending totals plus their differences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Model.Cashier.Report;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.Cashier;
using Models;

using System.Web;
using System.Data;
using Ac.Core;

namespace Ac.Business.TypeS.Cashier.Business
{
    /// <summary>
    /// 收银科目试算平衡表服务
    /// </summary>
    public class CashierAccountiTeconciliationListService : ICashierAccountiTeconciliationListService
    {
        /// <summary>
        /// Holds the bare account pairs after GetList's query, then is replaced by DataProcessing
        /// with the rows carrying computed totals.
        /// </summary>
        private List<CashierAccountiTeconciliationListDto> result;

        /// <summary>
        /// Set at the start of each GetList; every query helper reads Sid, Cid and the dates from
        /// here.
        /// </summary>
        private CashierAccountiTeconciliationListQueryParams requestParameters;
        /// <summary>
        /// Comma-separated ids written straight into IN clauses; aidstr may repeat an Aid when
        /// several cashier accounts share one account, which IN tolerates.
        /// </summary>
        private string cidstr;
        private string aidstr;
        public List<CashierAccountiTeconciliationListDto> GetList(CashierAccountiTeconciliationListQueryParams par)
        {
            this.requestParameters = par;
            // Inner join of cashier account to account on Aid; an empty Caids array skips the id
            // filter and AccountType -1 skips the type filter.
            this.result = DbManger.BizDb.Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db>((p, p1) => p.Aid == p1.Id)
                .WhereIF(par.Caids.Length > 0, p => par.Caids.Contains(p.Id))
                .WhereIF(par.AccountType != -1, p => p.AccountType == par.AccountType)
                .Select<CashierAccountiTeconciliationListDto>((p, p1) => new CashierAccountiTeconciliationListDto { Caid = p.Id, UserCode = p.UserCode, FullName = p.FullName, Aid = p1.Id, AUserCode = p1.UserCode, AFullName = p1.FullName })
                .ToList();
            // Returning here before the id strings are built matters, because an empty result
            // would produce "IN ()", which is not valid SQL.
            if (this.result.Any() == false)
            {
                return new List<CashierAccountiTeconciliationListDto>();
            }
            this.cidstr = string.Join(",", this.result.Select(p => p.Caid).ToArray());
            this.aidstr = string.Join(",", this.result.Select(p => p.Aid).ToArray());

            DataProcessing();
            // When set, only rows whose ending cashier and voucher totals differ are kept; both
            // branches sort by UserCode.
            if (par.IsShowDifferenceTotalAccount)
            {
                return this.result.Where(p => p.DifferenceTotalEnd != 0).OrderBy(p => p.UserCode).ToList();
            }
            return this.result.OrderBy(p => p.UserCode).ToList();
        }


        /// <summary>
        /// Reads the current result and id strings, so it relies on GetList having set them first.
        /// </summary>
        private void DataProcessing()
        {
            var cIni = this.GetCashierInitData();
            var cIniBill = this.GetCashierBillData(true);
            var cCurrentBill = this.GetCashierBillData(false);

            var aIni = this.GetAtypeInitData();
            var aIniBill = this.GetAtypeBillData(true);
            var aCurrentBill = this.GetAtypeBillData(false);
            // Each join uses into plus DefaultIfEmpty, so an account with no aggregate row still
            // yields one output row, with a freshly constructed temp dto standing in for the
            // missing sums.
            this.result = (from m in this.result
                           join y in cIni on m.Caid equals y.Caid into temp
                           from n in temp.DefaultIfEmpty((new CashierAccountiTeconciliationTempDto()))
                           join x in cIniBill on m.Caid equals x.Caid into temp1
                           from n1 in temp1.DefaultIfEmpty((new CashierAccountiTeconciliationTempDto()))
                           join y1 in cCurrentBill on m.Caid equals y1.Caid into temp2
                           from n2 in temp2.DefaultIfEmpty((new CashierAccountiTeconciliationTempDto()))
                           join z in aIni on m.Aid equals z.Aid into temp3
                           from n3 in temp3.DefaultIfEmpty((new CashierAccountiTeconciliationTempDto()))
                           join z1 in aIniBill on m.Aid equals z1.Aid into temp4
                           from n4 in temp4.DefaultIfEmpty((new CashierAccountiTeconciliationTempDto()))
                           join a in aCurrentBill on m.Aid equals a.Aid into temp5
                           from n5 in temp5.DefaultIfEmpty((new CashierAccountiTeconciliationTempDto()))
                           select new CashierAccountiTeconciliationListDto
                           {
                               // Example: opening Total 100, earlier bills J 30 and D 10 give
                               // CashierTotalIni 120; current J 50 and D 20 give CashierTotalEnd
                               // 150. If the voucher side reaches 145, DifferenceTotalEnd is 5.
                               Caid = m.Caid,
                               UserCode = m.UserCode,
                               FullName = m.FullName,
                               Aid = m.Aid,
                               AFullName = m.AFullName,
                               AUserCode = m.AUserCode,

                               CashierTotalIni = n.Total + n1.JTotal - n1.DTotal,
                               VoucherTotalIni = n3.Total + n4.JTotal - n4.DTotal,
                               DifferenceTotalIni = n.Total + n1.JTotal - n1.DTotal - (n3.Total + n4.JTotal - n4.DTotal),
                               CashierTotalJ = n2.JTotal,
                               VoucherTotalJ = n5.JTotal,
                               DifferenceTotalJ = n2.JTotal - n5.JTotal,
                               CashierTotalD = n2.DTotal,
                               VoucherTotalD = n5.DTotal,
                               DifferenceTotalD = n2.DTotal - n5.DTotal,
                               CashierTotalEnd = n.Total + n1.JTotal - n1.DTotal + n2.JTotal - n2.DTotal,
                               VoucherTotalEnd = n3.Total + n4.JTotal - n4.DTotal + n5.JTotal - n5.DTotal,
                               DifferenceTotalEnd = n.Total + n1.JTotal - n1.DTotal + n2.JTotal - n2.DTotal - (n3.Total + n4.JTotal - n4.DTotal + n5.JTotal - n5.DTotal),
                           }).ToList();

        }


        /// <summary>
        /// Sums IniTotal, or IniTotalY when Cid is not 9999, per Caid for the requested Sid, with
        /// values formatted directly into the SQL text rather than passed as parameters.
        /// </summary>
        private List<CashierAccountiTeconciliationTempDto> GetCashierInitData()
        {
            var strArr = new string[]{
            string.Format("SELECT Caid , SUM(IniTotal{0}) AS Total  FROM Ac_Bas_Cashier_Account_Init", requestParameters.Cid != 9999 ? "Y" : string.Empty, requestParameters.Sid),
            string.Format("WHERE Sid = {0}", requestParameters.Sid),
            string.Format("AND Caid IN ({0})",cidstr),
            requestParameters.Cid != 9999 ? string.Format("AND Cid = {0}", requestParameters.Cid) : string.Empty,
            "GROUP BY Caid"
            };
            // Rows map onto the temp dto by column name, so the aliases Caid and Total must match
            // its properties.
            return DbManger.Ado.SqlQuery<CashierAccountiTeconciliationTempDto>(string.Join(" ", strArr));
        }

        /// <summary>
        /// With isIni true it sums journal rows dated before DateStart; with false it sums rows
        /// from DateStart through DateEnd. Together with the opening balance, these two windows add
        /// up to the ending balance without overlap.
        /// </summary>
        private List<CashierAccountiTeconciliationTempDto> GetCashierBillData(bool isIni)
        {
            // The Y column suffix follows the same Cid rule as the opening-balance query, so both
            // sides sum the same kind of amount.
            var selectColumn = string.Format(" a.Caid, SUM(a.BorrowTotal{0}) as  JTotal , SUM(a.LoanTotal{0}) as DTotal ", requestParameters.Cid != 9999 ? "Y" : string.Empty);
            StringBuilder stb = new StringBuilder(2048);
            stb.Append(string.Format(" a.Sid = @Sid AND Caid IN ({0})", cidstr));
            stb.AppendIf(requestParameters.Cid != 9999, " AND a.Cid = @Cid");
            stb.AppendIf(isIni, " AND a.BusinessDate < @DateStart");
            stb.AppendIf(!isIni, " AND a.BusinessDate >= @DateStart AND  a.BusinessDate <= @DateEnd ");
            var strArr = new string[]{
            "SELECT",selectColumn ,
            "FROM dbo.Ac_Bill_Cashier_Journal a",
            "WHERE",stb.ToString(),
            "GROUP BY a.Caid"
            };
            var strSql = string.Join(" ", strArr);
            // Supplies the @ placeholders; dates are passed as yyyy-MM-dd strings, and Cid is
            // always included even when the filter that uses it is not added.
            var parameters = new
            {
                Sid = requestParameters.Sid,
                DateStart = requestParameters.DateStart.Format("yyyy-MM-dd"),
                DateEnd = requestParameters.DateEnd.Format("yyyy-MM-dd"),
                Cid = requestParameters.Cid
            };
            return DbManger.Ado.SqlQuery<CashierAccountiTeconciliationTempDto>(strSql, parameters);
        }


        /// <summary>
        /// Same shape as the cashier opening query but reads Ac_Bas_Finance_Init keyed by Aid; rows
        /// whose summed column is zero are excluded, which does not change the sum.
        /// </summary>
        private List<CashierAccountiTeconciliationTempDto> GetAtypeInitData()
        {
            var strArr = new string[]{
            string.Format("SELECT Aid , SUM(IniTotal{0}) AS Total  FROM Ac_Bas_Finance_Init", requestParameters.Cid != 9999 ? "Y" : string.Empty, requestParameters.Sid),
            string.Format("WHERE Sid = {0}", requestParameters.Sid),
            string.Format("AND Aid IN ({0})", aidstr),
            requestParameters.Cid != 9999 ? string.Format("AND Cid = {0}", requestParameters.Cid) : string.Empty,
            string.Format("AND IniTotal{0} != 0",requestParameters.Cid != 9999 ? "Y" : string.Empty),
            "GROUP BY Aid"
            };
            return DbManger.Ado.SqlQuery<CashierAccountiTeconciliationTempDto>(string.Join(" ", strArr));
        }



        /// <summary>
        /// Sums voucher item amounts per Aid by joining voucher headers (a) to their items (b),
        /// using the same before-start and in-range split as the cashier bills.
        /// </summary>
        private List<CashierAccountiTeconciliationTempDto> GetAtypeBillData(bool isIni)
        {
            string selectColumn = null;
            // When Cid is 9999 the debit and credit columns are summed directly. Otherwise b.Total
            // goes to JTotal when BorrowTotal is nonzero and to DTotal when LoanTotal is nonzero;
            // for example, an item with BorrowTotal 80 and Total 80 adds 80 to JTotal.
            if (requestParameters.Cid == 9999)
            {
                selectColumn = "b.aid, sum(case when b.BorrowTotal != 0 then b.BorrowTotal else 0 end ) as JTotal ,  sum(case when b.LoanTotal != 0 then b.LoanTotal else 0 end) as DTotal ";
            }
            else
            {
                selectColumn = "b.aid, sum(case when b.BorrowTotal != 0 then b.Total else 0 end ) as JTotal , sum(case when b.LoanTotal != 0 then b.Total else 0 end ) as DTotal";
            }
            StringBuilder stb = new StringBuilder(2048);
            stb.Append(" a.Sid = @Sid ");
            // Including unbookkept vouchers widens BillState to 0 or 3; otherwise only state 3
            // counts. RedState 0 is required in both cases.
            stb.AppendIf(requestParameters.IncludeUnbookkeptVouchers, " AND a.BillState IN (0,3) AND a.RedState = 0");
            stb.AppendIf(requestParameters.IncludeUnbookkeptVouchers == false, " AND a.BillState = 3 AND a.RedState = 0");
            stb.AppendIf(isIni, " AND a.BillDate < @DateStart");
            stb.AppendIf(!isIni, " AND a.BillDate >= @DateStart AND  a.BillDate <= @DateEnd ");
            stb.Append(string.Format(" AND b.Aid IN ({0})", aidstr));
            stb.AppendIf(requestParameters.Cid != 9999, " AND b.Cid = @Cid");
            var strArr = new string[]{"SELECT",selectColumn ,
            "FROM Ac_Bill_Voucher_Index a join Ac_Bill_Voucher_Item b on a.id = b.mid",
            "WHERE",stb.ToString(),
            "GROUP BY b.Aid"
            };
            var strSql = string.Join(" ", strArr);
            var parameters = new
            {
                Sid = requestParameters.Sid,
                DateStart = requestParameters.DateStart.Format("yyyy-MM-dd"),
                DateEnd = requestParameters.DateEnd.Format("yyyy-MM-dd"),
                Cid = requestParameters.Cid
            };
            return DbManger.Ado.SqlQuery<CashierAccountiTeconciliationTempDto>(strSql, parameters);
        }

    }
}
