/*
 * Builds and runs the raw SQL queries behind a supplementary account balance report, with every
 * filter taken from the shared par query object. GetAccountList should run first: it fills
 * atypeList and the comma-joined leaf account Ids in allAtypeId, which the other three queries
 * embed in their IN lists. GetFinanceInit reads stored opening balances, GetBillInit sums vouchers
 * dated before the start date, and GetBillData sums either movement within the date range or
 * year-to-date movement. The year-to-date case needs the period field, which GetPeriodDate fills.
 * When the currency or dimension options are selected, the rows returned are split per currency
 * and per checked dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.Business.TypeS.Extension;
using Ac.Core;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.S3.Enum;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 补充科目余额表
    /// </summary>
    public partial class SupplementaryAccountingBalanceTableService : ISupplementaryAccountingBalanceTableService
    {
        /// <summary>
        /// 查询期初值
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingBalanceTableListDto> GetFinanceInit()
        {
            var groupValue = string.Empty;
            var joinValue = string.Empty;
            var groupByValue = string.Empty;
            // A Cid of -1 means all currencies, so the currency filter is dropped; rows are also
            // limited to the leaf accounts collected by GetAccountList.
            var strWhere = $@" a.Sid = {par.Sid} {(par.Cid != -1 ? $@" AND a.Cid = {par.Cid} " : string.Empty)} AND a.Aid IN ({allAtypeId})";

            // groupValue feeds the SELECT list and groupByValue feeds the GROUP BY, so each option
            // must add the same column to both, or the query becomes invalid.
            if (this.isMulticurrency || par.Cid != -1)
            {
                groupValue += $@" ,a.Cid ";
                groupByValue += $@" , a.Cid";
            }

            #region  维度辅助 制单总表

            // Each checked dimension adds its column from the init item table b and a permission
            // filter on it; b is joined in only by the block below, which every checked dimension
            // triggers.
            if (par.CheckBtype)
            {
                groupValue += $@" ,b.Bid ";
                groupByValue += $@" , b.Bid";
                strWhere += $@"
                AND {par.IdBtype.PermissionFiltering("b.Bid", BaseInfoType.Ac_Cus, true)}";
            }

            if (par.CheckPtype)
            {
                groupValue += $@" ,b.Pid ";
                groupByValue += $@" , b.Pid";
                strWhere += $@"
                AND {par.IdPtype.PermissionFiltering("b.Pid", BaseInfoType.Ac_Pro, true)}";
            }

            if (par.CheckDepartment)
            {
                groupValue += $@" ,b.Did ";
                groupByValue += $@" , b.Did";
                strWhere += $@"
                AND {par.IdDepartment.PermissionFiltering("b.Did", BaseInfoType.Ac_Dep, true)}";
            }

            if (par.CheckEmployee)
            {
                groupValue += $@" ,b.Eid ";
                groupByValue += $@" , b.Eid";
                strWhere += $@"
                AND {par.IdEmployee.PermissionFiltering("b.Eid", BaseInfoType.Ac_EmpId, true)}";
            }

            if (par.CheckBrand)
            {
                groupValue += $@" ,b.Brid ";
                groupByValue += $@" , b.Brid";
                strWhere += $@"
                AND {par.IdBrand.PermissionFilteringBrand("b.Brid", true)}";
            }

            //只有选中了任意的制单总表，期初值就是制单总表的值
            if (par.CheckBtype || par.CheckPtype
                               || par.CheckDepartment
                               || par.CheckEmployee
                               || par.CheckBrand)
            {
                // With any dimension checked, totals come from the item rows so they split per
                // dimension; for example, one account with customers holding 100 and 50 yields two
                // rows instead of one row of 150.
                groupValue += $@" ,SUM(b.IniTotal) IniTotal ,SUM(b.IniTotalY) IniTotalY ,SUM(b.IniQty) IniQty,SUM(b.YearBorrow )YearBorrow, SUM(b.YearLoan )YearLoan ,SUM(b.YearBorrowY )YearBorrowY, SUM(b.YearLoanY )YearLoanY ";
                joinValue += @"JOIN dbo.Ac_Bas_Finance_Init_Item b ON a.id = b.Mid  ";
            }
            else
            {
                // With no dimension checked, the header rows already hold the per-account totals,
                // so no item join is needed.
                groupValue += $@" ,SUM(a.IniTotal) IniTotal ,SUM(a.IniTotalY) IniTotalY ,SUM(a.IniQty) IniQty ,SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan ,SUM(a.YearBorrowY )YearBorrowY, SUM(a.YearLoanY )YearLoanY ";
            }

            #endregion

            // Direction comes from the account table, and callers use it to decide which side a
            // balance sits on.
            var financeInitList = DbManger.SqlQueryable<SupplementaryAccountingBalanceTableListDto>($@"
                SELECT a.Aid ,d.Direction {groupValue} 
                FROM dbo.Ac_Bas_Finance_Init a 
                {joinValue}
                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                WHERE {strWhere}
                GROUP BY a.Aid ,d.Direction {groupByValue}").ToList();

            return financeInitList;
        }

        /// <summary>
        /// 获取凭证期初
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingBalanceTableListDto> GetBillInit()
        {

            var groupValue = string.Empty;
            // Vouchers dated before BillDateStart form the opening movement; only BillState 3
            // counts unless unbookkept vouchers are included (then 0 and 3), and only rows with
            // RedState 0 count.
            var strWhere = $@"  a.Sid = {par.Sid} AND a.BillDate < '{par.BillDateStart.Format("yyyy-MM-dd")}' AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({allAtypeId}) ";

            if (!par.IncludingProfitVoucher)
            {
                // Vouchers with SourceType 2 are left out unless IncludingProfitVoucher is set.
                strWhere += " AND a.SourceType != 2 ";
            }
            //币别
            if (par.Cid != -1)
            {
                // A Cid above 1 matches exactly, while 0 and 1 are filtered together; this agrees
                // with the inner select, which reports Cid 0 as 1. For example, par.Cid = 1 gives
                // "b.Cid In (0,1)".
                strWhere += par.Cid > 1 ? $@" AND b.Cid = {par.Cid}" : " AND b.Cid In (0,1) ";
            }

            var groupValue2 = string.Empty;
            // Here both strings carry the same columns on the alias t; one goes after the SELECT
            // columns and the other into the GROUP BY.
            if (this.isMulticurrency || par.Cid != -1)
            {
                groupValue += $@" , t.cid ";
                groupValue2 += $@" , t.cid ";
            }

            #region  维度辅助 制单总表

            // Permission filters refer to b because they land in the inner WHERE, while grouping
            // uses t from the outer query.
            if (par.CheckBtype)
            {
                groupValue += $@" ,t.Bid ";
                groupValue2 += $@" , t.Bid";
                strWhere += $@"
                AND {par.IdBtype.PermissionFiltering("b.Bid", BaseInfoType.Ac_Cus, true)}";
            }

            if (par.CheckPtype)
            {
                groupValue += $@" ,t.Pid ";
                groupValue2 += $@" , t.Pid";
                strWhere += $@"
                AND {par.IdPtype.PermissionFiltering("b.Pid", BaseInfoType.Ac_Pro, true)}";
            }

            if (par.CheckDepartment)
            {
                groupValue += $@" ,t.Did ";
                groupValue2 += $@" , t.Did";
                strWhere += $@"
                AND {par.IdDepartment.PermissionFiltering("b.Did", BaseInfoType.Ac_Dep, true)}";
            }

            if (par.CheckEmployee)
            {
                groupValue += $@" ,t.Eid ";
                groupValue2 += $@" , t.Eid";
                strWhere += $@"
                AND {par.IdEmployee.PermissionFiltering("b.Eid", BaseInfoType.Ac_EmpId, true)}";
            }

            if (par.CheckBrand)
            {
                groupValue += $@" ,t.Brid ";
                groupValue2 += $@" , t.Brid";
                strWhere += $@"
                AND {par.IdBrand.PermissionFilteringBrand("b.Brid", true)}";
            }

            #endregion

            // When Direction is 0 the balance is BorrowTotal minus LoanTotal, otherwise the
            // reverse. Quantity and original-currency Total are added when the line sits on the
            // account's own side, and subtracted when it does not. For example, a Direction 0
            // account with a borrow line of 100 (Qty 2) and a loan line of 30 (Qty 1) gives
            // IniTotal 70 and IniQty 1.
            var list = DbManger.SqlQueryable<SupplementaryAccountingBalanceTableListDto>($@"
                SELECT t.Aid ,t.Direction  {groupValue}
                 , CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE - t.Qty END   )
                         ELSE SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE - t.Qty END   ) END AS  IniQty 
                 , CASE WHEN t.Direction = 0 THEN SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Total ELSE - t.Total END   )
	                     ELSE  SUM(CASE WHEN t.LoanTotal != 0 THEN t.Total ELSE - t.Total END   ) END AS  IniTotalY
                 , CASE WHEN t.Direction = 0 THEN SUM( t.BorrowTotal - t.LoanTotal) ELSE  SUM( t.LoanTotal - t.BorrowTotal) END AS  IniTotal
                FROM (
	                SELECT 
		                CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END AS Cid ,
		                b.Aid ,b.Bid ,b.Pid ,b.Did ,b.Eid ,b.Brid ,
		                b.Total , b.BorrowTotal ,b.LoanTotal ,b.Qty,
		                d.Direction
	                FROM dbo.Ac_Bill_Voucher_Index a 
	                JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                JOIN dbo.Ac_Bas_Period c ON c.Sid = a.Sid AND a.BillDate BETWEEN c.FbeginData AND c.FEndData
	                JOIN dbo.Ac_Bas_Account d ON b.Aid = d.Id
	                WHERE {strWhere}
                 ) t
                GROUP BY  t.Aid ,t.Direction  {groupValue2} ").ToList();

            list.ToDataTable();
            return list;
        }

        /// <summary>
        /// 获取凭证(带筛选条件的)
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingBalanceTableListDto> GetBillData(int type)
        {
            // type 1 sums movement from BillDateStart to BillDateEnd, and type 2 sums from the
            // start of the fiscal year in period to BillDateEnd. Any other value adds no date
            // range and no sum columns.
            var groupValue = string.Empty;
            var strWhere = $@" a.Sid = {par.Sid} ";

            #region  查询月度
            if (type == 1)
            {
                strWhere +=
                    $@" AND a.BillDate BETWEEN  '{par.BillDateStart.Format("yyyy-MM-dd")}' AND  '{par.BillDateEnd.Format("yyyy-MM-dd")}' ";
            }
            if (type == 2)
            {
                // period is null when GetPeriodDate found no fiscal year covering the whole range,
                // or when it has not run yet. In that case no query is sent and an empty list
                // comes back.
                if (period == null)
                {
                    return new List<SupplementaryAccountingBalanceTableListDto>();
                }

                strWhere +=
                    $@" AND a.BillDate BETWEEN  '{period.FbeginData.Format("yyyy-MM-dd")}' AND  '{par.BillDateEnd.Format("yyyy-MM-dd")}' ";
            }

            // The state, red-state, account, profit-voucher and currency filters match
            // GetBillInit, so opening and movement figures cover the same vouchers.
            strWhere +=
                $@"  AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({allAtypeId}) ";

            if (!par.IncludingProfitVoucher)
            {
                strWhere += " AND a.SourceType != 2 ";
            }

            //币别
            if (par.Cid != -1)
            {
                strWhere += par.Cid > 1 ? $@" AND b.Cid = {par.Cid}" : " AND b.Cid In (0,1) ";
            }
            #endregion


            // groupValue later receives the SUM columns, so a separate groupValue2 holds only the
            // grouping columns for the GROUP BY.
            var groupValue2 = string.Empty;
            if (this.isMulticurrency || par.Cid != -1)
            {
                groupValue += $@" ,t.cid ";
                groupValue2 += $@" ,t.cid ";
            }

            #region  维度辅助 制单总表

            if (par.CheckBtype)
            {
                groupValue += $@" ,t.Bid ";
                groupValue2 += $@" , t.Bid";
                strWhere += $@"
                AND {par.IdBtype.PermissionFiltering("b.Bid", BaseInfoType.Ac_Cus, true)}";
            }

            if (par.CheckPtype)
            {
                groupValue += $@" ,t.Pid ";
                groupValue2 += $@" , t.Pid";
                strWhere += $@"
                AND {par.IdPtype.PermissionFiltering("b.Pid", BaseInfoType.Ac_Pro, true)}";
            }

            if (par.CheckDepartment)
            {
                groupValue += $@" ,t.Did ";
                groupValue2 += $@" , t.Did";
                strWhere += $@"
                AND {par.IdDepartment.PermissionFiltering("b.Did", BaseInfoType.Ac_Dep, true)}";
            }

            if (par.CheckEmployee)
            {
                groupValue += $@" ,t.Eid ";
                groupValue2 += $@" , t.Eid";
                strWhere += $@"
                AND {par.IdEmployee.PermissionFiltering("b.Eid", BaseInfoType.Ac_EmpId, true)}";
            }

            if (par.CheckBrand)
            {
                groupValue += $@" ,t.Brid ";
                groupValue2 += $@" , t.Brid";
                strWhere += $@"
                AND {par.IdBrand.PermissionFilteringBrand("b.Brid", true)}";
            }

            #endregion

            #region 金额

            // Both branches produce borrow and loan sums, but under different names: Current* for
            // the range and Year* for year-to-date. This lets the two result lists be merged
            // without their fields clashing.
            if (type == 1)
            {
              
                groupValue += $@"  ,
                SUM(t.BorrowTotal) AS CurrentBorrowTotal,
                SUM(t.LoanTotal) AS CurrentLoanTotal ";

                // Each BookFormats value adds a matching pair of columns: quantity pairs for
                // NumberColumnAmount and original-currency pairs for OriginalCurrenceyMoney; any
                // other format gets only the amount sums.
                switch (par.BookFormats)
                {
                    case BookFormat.NumberColumnAmount:
                        {
                            // A line's Qty is counted on whichever side has a nonzero amount, so a
                            // line with BorrowTotal 100 and Qty 5 adds 5 to CurrentBorrowQty and
                            // nothing to CurrentLoanQty.
                            groupValue += @" , SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE 0 END) CurrentBorrowQty,
                                        SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE 0 END) CurrentLoanQty ";
                            break;
                        }
                    case BookFormat.OriginalCurrenceyMoney:
                        {
                            groupValue += @" , SUM( CASE WHEN t.BorrowTotal !=0 THEN t.Total ELSE 0 END ) AS CurrentBorrowTotalY,
                SUM( CASE WHEN t.LoanTotal !=0 THEN t.Total ELSE 0 END ) AS CurrentLoanTotalY  ";
                            break;
                        }
                }
            }
            else if (type == 2)
            {
                groupValue += $@"  ,
                SUM(t.BorrowTotal) AS YearBorrowTotal,
                SUM(t.LoanTotal) AS YearLoanTotal ";
                switch (par.BookFormats)
                {
                    case BookFormat.NumberColumnAmount:
                        {
                            groupValue += @" , SUM(CASE WHEN t.BorrowTotal != 0 THEN t.Qty ELSE 0 END) YearBorrowQty,
                                        SUM(CASE WHEN t.LoanTotal != 0 THEN t.Qty ELSE 0 END) YearLoanQty ";
                            break;
                        }
                    case BookFormat.OriginalCurrenceyMoney:
                        {
                            groupValue += @" , SUM( CASE WHEN t.BorrowTotal !=0 THEN t.Total ELSE 0 END ) AS YearBorrowTotalY,
                SUM( CASE WHEN t.LoanTotal !=0 THEN t.Total ELSE 0 END ) AS YearLoanTotalY   ";
                            break;
                        }
                }
            }

            #endregion

            // The inner join to Ac_Bas_Period keeps only vouchers whose date falls inside a period
            // defined for the same Sid.
            var list = DbManger.SqlQueryable<SupplementaryAccountingBalanceTableListDto>($@"SELECT t.Aid ,t.Direction  {groupValue}
                        FROM (
	                        SELECT 
		                        CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END AS Cid ,
		                        b.Aid ,b.Bid ,b.Pid ,b.Did ,b.Eid ,b.Brid ,
		                        b.Total , b.BorrowTotal ,b.LoanTotal ,b.Qty,
		                        d.Direction
	                        FROM dbo.Ac_Bill_Voucher_Index a 
	                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                        JOIN dbo.Ac_Bas_Period c ON c.Sid = a.Sid AND a.BillDate BETWEEN c.FbeginData AND c.FEndData
	                        JOIN dbo.Ac_Bas_Account d ON b.Aid = d.Id
	                        WHERE {strWhere}
                         ) t
                        GROUP BY t.Aid ,t.Direction {groupValue2}  ").ToList();
            list.ToDataTable();
            return list;
        }

        /// <summary>
        ///查找查询日期所在的会计年度
        /// </summary>
        /// <returns></returns>
        private Models.Ac_Bas_Period_Db GetPeriodDate()
        {
            // Periods are grouped by FYear to get each year's earliest begin and latest end; a
            // year is chosen only if it contains both the start and end dates, so a range crossing
            // two fiscal years finds nothing. TOP 1 has no ORDER BY, so if several years match,
            // which one comes back is left to the database.
            var sql = $@"SELECT TOP 1 * FROM (
                        SELECT FYear, MIN(FbeginData)FbeginData, MAX(FEndData) FEndData  FROM dbo.Ac_Bas_Period WHERE Sid = @ParSid  GROUP BY FYear
                    ) t WHERE t.FbeginData <= @BillDateStart AND @BillDateEnd <= t.FEndData";
            // The result is stored in the period field as well as returned, because GetBillData
            // reads the field for its type 2 range.
            period = DbManger.Ado.SqlQuerySingle<Models.Ac_Bas_Period_Db>(sql, new[]
            {
                new SqlSugar.SugarParameter("@ParSid", par.Sid),
                new SqlSugar.SugarParameter("@BillDateStart", par.BillDateStart),
                new SqlSugar.SugarParameter("@BillDateEnd", par.BillDateEnd)
            });
            return period;
        }

        /// <summary>
        /// 获取全科目
        /// </summary>
        /// <returns></returns>
        private List<Models.Ac_Bas_Account_Dto> GetAccountList()
        {
            //科目编码筛选
            var strWhere = $@" Sid  = {par.Sid} AND UserCode !=''  ";
            // The start code is an inclusive lower bound; single quotes are doubled before the
            // value is placed in the SQL text.
            if (!par.UserCodeStart.IsNullOrEmpty())
            {
                strWhere += $@" AND UserCode >='{par.UserCodeStart.Replace("'", "''")}' ";
            }

            if (!par.UserCodeEnd.IsNullOrEmpty())
            {
                // Since the end code is present here, this test is true only when a start code is
                // also given. In that case the bound uses EndAddOne's value with a strict
                // less-than; an end code given alone is an inclusive bound.
                if (par.UserCodeStart.IsNullOrEmpty().Equals(par.UserCodeEnd.IsNullOrEmpty()))
                {
                    strWhere += $@" AND UserCode <'{par.UserCodeEnd.EndAddOne().Replace("'", "''")}' ";
                }
                else
                {
                    strWhere += $@" AND UserCode <='{par.UserCodeEnd.Replace("'", "''")}' ";
                }
            }

            //显示末级科目
            if (par.DisplayEndLevelAccount)
            {
                // Only accounts with no children (SonNum 0) whose Leveal lies between
                // ATypeGradeStart and ATypeGradeEnd, both inclusive, are kept.
                strWhere += $@" AND SonNum = 0  AND Leveal >= {par.ATypeGradeStart} AND Leveal <= {par.ATypeGradeEnd} ";
            }

            var allSql =
                $@" SELECT id,FullName,TypeId,ParId,UserCode,SonNum ,Leveal,Direction ,[Type]   FROM dbo.Ac_Bas_Account  WHERE {strWhere}   ORDER BY UserCode ";

            // atypeList is kept in a field in UserCode order and holds parent accounts as well as
            // leaves.
            atypeList = DbManger.SqlQueryable<Models.Ac_Bas_Account_Dto>(allSql).ToList();

            // Only leaf accounts (SonNum 0) go into allAtypeId, so the other queries fetch figures
            // for leaves alone. For example, leaves with Ids 5 and 8 produce "5,8".
            allAtypeId = string.Join(",", atypeList.Where(s=>s.SonNum ==0).Select(s => s.Id).ToArray());

            return atypeList;
        }
    }
}
