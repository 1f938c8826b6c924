/*
 * Builds a balance-sheet report for one Sid and one accounting period. It checks that the books
 * are open, finds the queried period and the template lines, loads the accounts and per-line
 * account formulas, pulls opening balances and voucher debit/credit totals from the database, and
 * fills every report cell. GetList is the only entry point. It stores the query and all
 * intermediate data in instance fields, then calls GetAccountInfo, GetAtypeFormulaInfo and
 * ReportDataProcessing in that order, because each step reads what the previous one filled. A cell
 * is either a signed sum over formula accounts, which also records per-account detail rows, or an
 * arithmetic expression over earlier report lines evaluated with Flee.
 */
using Ac.Model.QueryParams.Accounting;
using SqlSugar;
using Ac.Model.Report;
using Ac.Core.Cache;
using System;
using Ac.Model.Report.Template;
using Ac.Model.Cache;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Ac.Business.Core.Bill;
using Ac.Business.TypeS.Extension;
using Ac.Model.Report.FormulaReport;
using Models;
using Ac.Model.Enum.Report;
using Ac.Model.S3.Enum;
using Flee.PublicTypes;
using System.Text.RegularExpressions;
using System.Dynamic;

namespace Ac.Business.TypeS.Report.Ledger
{
    public class BalanceSheetQueryService : Ac.IBusiness.Report.Ledger.IBalanceSheetQueryService
    {      
        /// <summary>
        /// Set from whether a period cache entry exists for par.Sid; GetList stops with an error
        /// when it is false.
        /// </summary>
        bool isOpen;
        /// <summary>
        /// Query of the current GetList call. Every SQL builder and helper reads Sid, dates,
        /// DisplayMode, IdDepartment and IncludeUnbookkeptVouchers from here, so the helpers only
        /// work after GetList has assigned it.
        /// </summary>
        FormulaReportQueryParams par;        
        /// <summary>
        /// True when the queried fiscal year is later than the year of the opening period, or when
        /// there is no opening period, which counts as year 0. Then opening balances are IniTotal
        /// plus all vouchers dated before queryYearStartDate; otherwise YearTotal is used alone.
        /// </summary>
        bool isSameYearQuery;
        /// <summary>
        /// Begin date of month 1 of the queried year; vouchers dated strictly before it form the
        /// carried-over part of the opening balance.
        /// </summary>
        DateTime queryYearStartDate;//查询年度起始日期
        /// <summary>
        /// Assigned only when DisplayMode is 1, as the end date of the period before the queried
        /// one. It is read by the adjustment columns and by GetCheckEndTotal with isIni true, which
        /// only run in that mode.
        /// </summary>
        DateTime queryIniTotalEndDate;//年初余额查询终止日期
        /// <summary>
        /// Taken from the first template index row, so all formula and account queries use this
        /// single template.
        /// </summary>
        long templateId;
        /// <summary>
        /// 当前会计期间
        /// </summary>
        Ac_Bas_Period_Db currentPeriod;
        /// <summary>
        /// 资产负债表索引
        /// </summary>
        List<Ac_Report_Balance_Sheet_Index_Db> indexBalanceModel;
        /// <summary>
        /// 所有公式
        /// </summary>
        ILookup<string, AtypeFormula> dicAllFormula;
        /// <summary>
        /// 所有科目
        /// </summary>
        Dictionary<int, AccountInfo> dicAllAtype;
        /// <summary>
        /// Parent accounts (SonNum &gt; 0) used by formulas, keyed by Id, each with ChildNodeIds
        /// holding its leaf descendants; parent amounts are always summed over those leaves.
        /// </summary>
        Dictionary<int, AccountInfo> dicParentAtype;
        /// <summary>
        /// 所有科目id
        /// </summary>
        string allAtypeId;
        /// <summary>
        /// Opening balances per leaf account from GetFinanceInitData; accounts whose totals are all
        /// zero have no entry.
        /// </summary>
        List<IniData> dataIniList;
        /// <summary>
        /// Voucher totals dated before queryYearStartDate; left empty unless isSameYearQuery, so
        /// begin columns then add nothing from vouchers.
        /// </summary>
        List<VoucherData> dataBeforeList;
        /// <summary>
        /// Voucher totals up to and including queryIniTotalEndDate; only loaded and read when
        /// DisplayMode is 1.
        /// </summary>
        List<VoucherData> dataIniVoucherList;
        /// <summary>
        /// Voucher totals up to and including par.DateEnd; used by the end-of-period columns.
        /// </summary>
        List<VoucherData> dataAfterList;
        /// <summary>
        /// Report lines in LineNumber1 order. Formula cells read earlier entries of this list by
        /// position, so it must be filled in that order.
        /// </summary>
        List<ReportBalanceSheetDto> result;
        /// <summary>
        /// One entry per formula account per Item cell, holding the account's amount before the
        /// line operator's sign is applied.
        /// </summary>
        List<ReportBalanceSheetDetailDto> resultDetails;
        /// <summary>
        /// 计算余额方法
        /// </summary>
        Func<VoucherData, AtypeFormula, decimal> calculation;
        /// <summary>
        /// 需要校验的数据源
        /// </summary>
        ReportValueSource[] checkValue = new ReportValueSource[] { ReportValueSource.BalanceEndingOfSelectedAccountsByBaseDepartmentItemGroup, ReportValueSource.BalanceEndingOfSelectedAccountsByReportDepartmentItemGroup };
        /// <summary>
        /// 是否需要过滤部门
        /// </summary>
        bool isNeedGilterDepartment;
        /// <summary>
        /// 资产负债表 获取数据集
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns>返回主体数据集</returns>
        public ObjResult<ReportBalanceSheetSummaryDto> GetList(FormulaReportQueryParams par)
        {
            // Every failure is caught below and returned as an error result carrying only the
            // exception message, including database errors and the formula errors thrown by
            // GetCellValue; main and detail data are returned only when all steps complete.
            try
            {
                this.par = par;
                // A blank or whitespace IdDepartment means no department filter. Otherwise every
                // query gets the clause from FilterDepartment, and opening balances switch to the
                // item-level table.
                isNeedGilterDepartment = !String.IsNullOrWhiteSpace(par.IdDepartment);
                //判断是否开启了账套
                Ac_Bas_Period_Cache period = CachePeriod.GetData(par.Sid);
                isOpen = period != null;
                if (!isOpen)
                {
                    return new ObjResult<ReportBalanceSheetSummaryDto>("系统未开账!");
                }
                //获取会计期间
                currentPeriod = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FbeginData == par.DateStart && p.FEndData == par.DateEnd).First();
                // The period must match both DateStart and DateEnd exactly; a range that spans
                // several periods or misses the period boundaries finds nothing and ends here.
                if (currentPeriod == null)
                {
                    return new ObjResult<ReportBalanceSheetSummaryDto>("查询期间不存在!");
                }
                // All template index rows of the Sid; they are the report lines, and an empty set
                // means no template is configured.
                indexBalanceModel = DbManger.GetList<Ac_Report_Balance_Sheet_Index_Db>(p => p.Sid == par.Sid);
                if (indexBalanceModel.Count == 0)
                {
                    return new ObjResult<ReportBalanceSheetSummaryDto>("系统未设置该报表模板!");
                }
                var startPeriod = PeriodService.GetStartUsingPeroidInfo(par.Sid);//获取开账会计期间
                var startYear = startPeriod?.FYear ?? 0;
                // If the books opened in year Y, querying a period of year Y gives false and
                // querying year Y+1 gives true.
                isSameYearQuery = currentPeriod.FYear > startYear;
                //查询年度起始日期
                queryYearStartDate = DbManger.Queryable<Ac_Bas_Period_Db>()
                   .Where(p => p.Sid == par.Sid && p.FYear == currentPeriod.FYear && p.FMonth == 1)
                   .Select(p => p.FbeginData).First();
                //年初数查询截至日期 年查询取该年月份的期末日期
                if (par.DisplayMode == 1) //月查询取上一月末期间
                {
                    // Monthly mode: querying month 1 of year Y takes the end date of month 12 of
                    // year Y−1, and querying month 5 takes the end date of month 4 of Y.
                    queryIniTotalEndDate = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid)
                        .WhereIF(currentPeriod.FMonth == 1, p => p.FYear == currentPeriod.FYear - 1 && p.FMonth == 12)
                        .WhereIF(currentPeriod.FMonth > 1, p => p.FYear == currentPeriod.FYear && p.FMonth == currentPeriod.FMonth - 1)
                    .Select(p => p.FEndData).First();
                }
                // Signed movement in the formula account's direction: Direction true (credit, per
                // the comment in DirectionTotalProcessing) gives credit minus debit, otherwise
                // debit minus credit. Debit 300 and credit 100 give 200 for a debit account and
                // −200 for a credit account. Callers pass the formula account, so a parent's
                // leaves are measured in the parent's direction.
                calculation = (voucher, atypeRow) =>
                {
                    return atypeRow.Direction ? voucher.LoanTotal - voucher.BorrowTotal : voucher.BorrowTotal - voucher.LoanTotal;
                };
                // All index rows are expected to share one template; only the first row's
                // TemplateId is read.
                templateId = indexBalanceModel.Select(p => p.TemplateId).First();
                // Order matters: GetAtypeFormulaInfo looks each formula Aid up in dicAllAtype, and
                // ReportDataProcessing needs allAtypeId, dicParentAtype and dicAllFormula.
                GetAccountInfo();
                GetAtypeFormulaInfo();
                ReportDataProcessing();//处理是报表数据
            }
            catch (Exception ex)
            {
                return new ObjResult<ReportBalanceSheetSummaryDto>(ex.Message);
            }
            // Both lists are the fields filled by ReportDataProcessing during this call.
            return new ObjResult<ReportBalanceSheetSummaryDto>(new ReportBalanceSheetSummaryDto()
            {
                MainData = result,
                DetailData = resultDetails
            });
        }
        /// <summary>
        /// 获取所有公式涉及的科目信息
        /// </summary>
        private void GetAccountInfo()
        {
            // Copies every account used by any formula of the template into #tempAid. It then
            // returns those accounts plus every leaf (SonNum = 0) of the Sid whose TypeId starts
            // with a referenced parent's TypeId. UNION removes a leaf that is found both ways, and
            // the temp table is dropped at the end of the batch.
            string sql = @" /*所有公式科目信息*/
                    SELECT a.Id,a.Direction, a.TypeId,a.SonNum ,a.FullName,a.UserCode,a.CheckBtype,a.CheckDepartment,a.CheckEmployee,a.CheckPtype
                    INTO #tempAid FROM Ac_Bas_Account a JOIN (
	                    SELECT DISTINCT Aid FROM dbo.Ac_Report_Formula WHERE TemplateId = @parTemplateId
                    ) b  ON a.Id = b.Aid 

                    SELECT * FROM (
	                    /*公式父节点的所有子节点*/
	                    SELECT c.Id,c.TypeId,c.Direction,0 AS SonNum ,c.FullName ,c.UserCode,c.CheckBtype,c.CheckDepartment,c.CheckEmployee,c.CheckPtype
	                    FROM dbo.Ac_Bas_Account c JOIN #tempAid d 
	                    ON c.Sid = @parSid AND c.TypeId LIKE d.TypeId+'%' AND c.SonNum = 0 AND d.SonNum > 0
	                    UNION 
	                    /*子节点去重*/
	                    SELECT Id ,TypeId,Direction,SonNum,FullName ,UserCode,CheckBtype,CheckDepartment,CheckEmployee,CheckPtype FROM #tempAid
                    ) t ORDER BY t.TypeId
                    DROP TABLE #tempAid ";
            List<AccountInfo> list = DbManger.Ado.SqlQuery<AccountInfo>(sql, new { parTemplateId = templateId, parSid = par.Sid });
            // Comma list of leaf Ids only. It is pasted into the IN (...) clauses of the balance
            // and voucher queries, so database totals exist only for leaves and parents are built
            // from them.
            allAtypeId = String.Join(",", list.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());
            // Keyed by account Id. Every Aid later read from formula, balance and voucher rows is
            // looked up here with the indexer, which throws when the key is missing.
            dicAllAtype = list.MappingList().ToDictionary(p => p.Id, p => p);
            dicParentAtype = new Dictionary<int, AccountInfo>();
            foreach (var item in list.Where(p => p.SonNum > 0))
            {
                // Prefix match at any depth: a parent with TypeId 1001 and leaves 100101 and
                // 10010201 gets both leaf Ids, while an intermediate node with SonNum > 0 is left
                // out.
                item.ChildNodeIds = list.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(item.TypeId)).Select(p => p.Id).ToArray();
                dicParentAtype.Add(item.Id, item);
            }
        }
        /// <summary>
        /// 获取公式科目
        /// </summary>
        private void GetAtypeFormulaInfo()
        {
            // Mid links a formula to an index row Id, ColumnType to the report column, Operator
            // gives the sign, and ValueRule tells how the balance is taken.
            List<AtypeFormula> list = DbManger.Ado.SqlQuery<AtypeFormula>("SELECT Id, Mid, ColumnType, Operator, Aid, ValueRule FROM Ac_Report_Formula WHERE TemplateId = @parTemplateId", new { parTemplateId = templateId });
            list.ForEach(x =>
            {
                // Account attributes are copied onto each formula so later code needs no further
                // lookup. IsParent marks formulas whose amounts must be summed over dicParentAtype
                // children.
                x.Direction = dicAllAtype[x.Aid].Direction;
                x.IsParent = dicAllAtype[x.Aid].SonNum > 0;
                x.UserCode = dicAllAtype[x.Aid].UserCode;
                x.FullName = dicAllAtype[x.Aid].FullName;
            });
            // Key is the index row Id followed by the column type text, e.g. Mid 15 and a column
            // named EndTotal1 give 15EndTotal1. GetCellValue builds the same string, and a key
            // with no formulas yields an empty sequence, not an error.
            dicAllFormula = list.ToLookup(p => p.Mid.ToString() + p.ColumnType.ToString());
        }
        /// <summary>
        /// 部门穿透检测
        /// </summary>
        /// <returns>sql</returns>
        private string FilterDepartment(string columnName)
        {
            // Without a department filter nothing is appended, so callers can always concatenate
            // the result.
            if (!isNeedGilterDepartment)
            {
                return string.Empty;
            }
            // The leading AND lets this be appended straight after an existing condition;
            // columnName decides which table's department column is filtered.
            return "  AND " + SqlFunExtension.PermissionFiltering(par.IdDepartment, columnName, BaseInfoType.Department, true);
        }
        /// <summary>
        /// 查询年初科目余额(自动取，本年累计，不含当年）
        /// 部门穿透是代码判断则只查有辅助项之和,否则为账表数据
        /// </summary>
        /// <returns>返回科目余额</returns>
        private List<IniData> GetFinanceInitData()
        {
            string sql = string.Empty;
            // Without a department filter, totals come from the account-level table for the Sid;
            // with one, they come from the item-level table, whose rows carry a department column
            // that can be filtered.
            if (!isNeedGilterDepartment)
            {
                // Sums per leaf account. The outer filter drops accounts whose YearTotal and
                // IniTotal are both zero, so callers treat a missing row as zero.
                sql = $@"SELECT * FROM (
	                SELECT Aid,SUM(YearTotal)YearTotal, SUM(IniTotal)IniTotal 
	                FROM dbo.Ac_Bas_Finance_Init 
	                WHERE Sid = {par.Sid} AND Aid IN ({allAtypeId})
                    GROUP BY Aid
                    ) t WHERE t.YearTotal <> 0 OR t.IniTotal <> 0";
            }
            else
            {
                sql = $@"SELECT * FROM (
	                SELECT Aid,SUM(YearTotal)YearTotal, SUM(IniTotal)IniTotal 
	                FROM dbo.Ac_Bas_Finance_Init_Item 
	                WHERE Aid IN ({allAtypeId}) {FilterDepartment("Did")}
                    GROUP BY Aid
                    ) t WHERE t.YearTotal <> 0 OR t.IniTotal <> 0";
            }
            var list = DbManger.Ado.SqlQuery<IniData>(sql);
            list.ForEach(x =>
            {
                // Direction is copied so parent sums can flip leaves whose direction differs from
                // the parent's.
                x.Direction = dicAllAtype[x.Aid].Direction;
            });
            return list;
        }
        /// <summary>
        /// 查询月发生额（从会计期间起始-截止,含报表期间，期初科目余额）
        /// </summary>
        /// <param name="endDate">截止日期</param>
        /// <param name="LessThanOrEqual">是否小等于截止日期</param>
        private List<VoucherData> GetVoucherData(DateTime endDate, bool LessThanOrEqual)
        {
            // Vouchers of the Sid dated on or before (inclusive) or strictly before (exclusive)
            // endDate, compared at day precision. Only state 3 is counted, or states 0 and 3 when
            // unbookkept vouchers are included; RedState must be 0. Only leaf accounts in
            // allAtypeId are read, plus the optional department filter on the item's Did.
            var billCondition = $@"  a.Sid = {par.Sid} AND a.BillDate {(LessThanOrEqual ? " <= " : " < ")} '{endDate.Format("yyyy-MM-dd")}' AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({allAtypeId})  {FilterDepartment("b.Did")}";
            // One row per leaf with summed debit (BorrowTotal) and credit (LoanTotal); accounts
            // without vouchers have no row and count as zero.
            var list = DbManger.Ado.SqlQuery<VoucherData>(string.Format(@"
                    SELECT b.Aid,SUM(BorrowTotal)BorrowTotal, SUM(LoanTotal)LoanTotal   FROM 
                    dbo.Ac_Bill_Voucher_Index a 
                    JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                    WHERE {0} 
                    GROUP BY b.Aid ", billCondition));
            list.ForEach(x =>
            {
                x.Direction = dicAllAtype[x.Aid].Direction;
            });
            return list;
        }
        /// <summary>
        /// 取需要校验部门的科目 汇总总额
        /// </summary>
        /// <param name="isIni">是否年初余额</param>
        private decimal GetCheckEndTotal(AtypeFormula atypeRow, bool isIni)
        {
            // Only the two department/item-group rules are handled here. Any other rule, an
            // account not loaded, or an account with no auxiliary check returns 0.
            if (!IsCheckValue(atypeRow))
            {
                return 0;
            }
            if (!dicAllAtype.ContainsKey(atypeRow.Aid))
            {
                return 0;
            }
            AccountInfo account = dicAllAtype[atypeRow.Aid];
            if (!account.CheckBtype && !account.CheckDepartment && !account.CheckEmployee && !account.CheckPtype)
            {
                return 0;
            }
            //sql条件
            StringBuilder sbWhere = new StringBuilder(1000);
            // A leaf compares its own Id; a parent matches any of its leaves from dicParentAtype.
            sbWhere.Append(" Aid ");
            if (account.SonNum == 0)
            {
                sbWhere.Append($" = {account.Id}");
            }
            else
            {
                sbWhere.Append($" IN ({String.Join(",", dicParentAtype[account.Id].ChildNodeIds)})");
            }
            // Each enabled auxiliary check requires a positive id in its column, so rows without
            // that assignment are excluded.
            if (account.CheckBtype)
            {
                sbWhere.Append(" AND Bid > 0");
            }
            if (account.CheckDepartment)
            {
                sbWhere.Append(" AND Did > 0");
            }
            if (account.CheckEmployee)
            {
                sbWhere.Append(" AND Eid > 0");
            }
            if (account.CheckPtype)
            {
                sbWhere.Append(" AND Pid > 0");
            }
            // The department clause joins the same condition, which both the opening-item half and
            // the voucher half of the query reuse.
            sbWhere.Append(FilterDepartment("Did"));
            //汇总字段
            var sSum = string.Empty;
            // Group columns follow the enabled checks: CheckBtype and CheckDepartment give " Bid,
            // Did,", and the trailing comma is removed next. The early return above guarantees at
            // least one column, so Remove never sees an empty string.
            string sbGroup = (account.CheckBtype ? " Bid," : sSum) + (account.CheckDepartment ? " Did," : sSum) + (account.CheckEmployee ? " Eid," : sSum) + (account.CheckPtype ? " Pid," : sSum);
            sbGroup = sbGroup.Remove(sbGroup.Length - 1);
            var sWhere = sbWhere.ToString();
            StringBuilder sbVoucherWhere = new StringBuilder(500);
            // isIni selects the end of the previous period for the adjustment columns; otherwise
            // the report's DateEnd is used. Both bounds are inclusive.
            sbVoucherWhere.Append($" a.Sid = {par.Sid}  AND a.BillDate <= '{(isIni ? queryIniTotalEndDate.Format("yyyy-MM-dd") : par.DateEnd.Format("yyyy-MM-dd"))}'");
            // The trailing AND is followed directly by sWhere, whose leading space keeps the
            // tokens apart.
            sbVoucherWhere.Append($" AND a.BillState {(par.IncludeUnbookkeptVouchers ? "in (0,3) " : "  = 3 ")} AND a.RedState = 0  AND");
            sbVoucherWhere.Append(sWhere);
            // Opening item balances and voucher movements are unioned per auxiliary group and
            // regrouped. Each group's balance is computed in the account's direction: a positive
            // balance stays on the account's own side, and a negative one moves as a positive
            // amount to the other side. Outer sums give total debit-side and credit-side balances.
            // Example for a debit account: group A 100+50−0=150 goes to debit; group B 0+20−80=−60
            // gives credit 60.
            string sql = $@"
SELECT SUM(c.BorrowTotal+c.BorrowTotal1) as BorrowTotal,SUM(c.LoanTotal+c.LoanTotal1) as LoanTotal FROM (
	select CASE WHEN {(account.Direction ? 1 : 0)}=0 and B.initotal+B.BorrowTotal-B.LoanTotal>0 THEN B.initotal+B.BorrowTotal-B.LoanTotal else 0 end as BorrowTotal,
		   CASE WHEN {(account.Direction ? 1 : 0)}=0 and B.initotal+B.BorrowTotal-B.LoanTotal<0 THEN -(B.initotal+B.BorrowTotal-B.LoanTotal) else 0 end as LoanTotal,
		   CASE WHEN {(account.Direction ? 1 : 0)}=1 and B.initotal+B.LoanTotal-B.BorrowTotal>0 THEN B.initotal+B.LoanTotal-B.BorrowTotal else 0 end as LoanTotal1,
		   CASE WHEN {(account.Direction ? 1 : 0)}=1 and B.initotal+B.LoanTotal-B.BorrowTotal<0 THEN -(B.initotal+B.LoanTotal-B.BorrowTotal) else 0 end as BorrowTotal1 
	from (
        
        SELECT {sbGroup} ,SUM(IniTotal) initotal,SUM(BorrowTotal) as BorrowTotal,SUM(LoanTotal) as  LoanTotal FROM 
		    (
		        select {sbGroup} ,SUM(IniTotal) initotal,0 as BorrowTotal,0 as  LoanTotal from Ac_Bas_Finance_Init_Item 
		        where {sWhere}
		        group by {sbGroup}
		        union all
		        select {sbGroup}, 0 as initotal,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item b
		        inner join Ac_Bill_Voucher_Index a on a.Id=b.Mid
		        where {sbVoucherWhere.ToString()}
		        group by {sbGroup}
        )  t GROUP BY {sbGroup}

	 ) B 
) c ";
            // No result row gives 0; otherwise the base rule takes the debit-side total and the
            // report rule the credit-side total.
            VoucherData voucherData = DbManger.Ado.SqlQuerySingle<VoucherData>(sql);
            if (voucherData == null)
            {
                return 0;
            }
            //借取借，贷取贷
            return atypeRow.ValueRule == ReportValueSource.BalanceEndingOfSelectedAccountsByBaseDepartmentItemGroup ? voucherData.BorrowTotal : voucherData.LoanTotal;
        }
        /// <summary>
        /// 取需要校验部门的科目 汇总期初总额
        /// </summary>
        private decimal GetCheckBeginTotal(AtypeFormula atypeRow)
        {
            // Same filtering, grouping and side split as GetCheckEndTotal; only the voucher date
            // range and the opening column differ.
            if (!IsCheckValue(atypeRow))
            {
                return 0;
            }
            if (!dicAllAtype.ContainsKey(atypeRow.Aid))
            {
                return 0;
            }
            AccountInfo account = dicAllAtype[atypeRow.Aid];
            if (!account.CheckBtype && !account.CheckDepartment && !account.CheckEmployee && !account.CheckPtype)
            {
                return 0;
            }
            //sql条件
            StringBuilder sbWhere = new StringBuilder(1000);
            sbWhere.Append(" Aid ");
            if (account.SonNum == 0)
            {
                sbWhere.Append($" = {account.Id}");
            }
            else
            {
                sbWhere.Append($" IN ({String.Join(",", dicParentAtype[account.Id].ChildNodeIds)})");
            }
            if (account.CheckBtype)
            {
                sbWhere.Append(" AND Bid > 0");
            }
            if (account.CheckDepartment)
            {
                sbWhere.Append(" AND Did > 0");
            }
            if (account.CheckEmployee)
            {
                sbWhere.Append(" AND Eid > 0");
            }
            if (account.CheckPtype)
            {
                sbWhere.Append(" AND Pid > 0");
            }
            sbWhere.Append(FilterDepartment("Did"));
            //汇总字段
            var sSum = string.Empty;
            string sbGroup = (account.CheckBtype ? " Bid," : sSum) + (account.CheckDepartment ? " Did," : sSum) + (account.CheckEmployee ? " Eid," : sSum) + (account.CheckPtype ? " Pid," : sSum);
            sbGroup = sbGroup.Remove(sbGroup.Length - 1);
            var sWhere = sbWhere.ToString();
            StringBuilder sbVoucherWhere = new StringBuilder(500);
            // Vouchers strictly before the start of the queried year, i.e. what builds the balance
            // carried into that year.
            sbVoucherWhere.Append($" a.Sid = {par.Sid}  AND a.BillDate < '{queryYearStartDate.Format("yyyy-MM-dd")}'");
            sbVoucherWhere.Append($" AND a.BillState {(par.IncludeUnbookkeptVouchers ? "in (0,3) " : "  = 3 ")} AND a.RedState = 0  AND");
            sbVoucherWhere.Append(sWhere);
            // The opening column is IniTotal when isSameYearQuery, added to the earlier vouchers,
            // otherwise YearTotal. A group with debit balance 30 and another with credit balance
            // 10 give 30 under the base rule and 10 under the report rule.
            string sql = $@"
            SELECT SUM(c.BorrowTotal+c.BorrowTotal1) as BorrowTotal,SUM(c.LoanTotal+c.LoanTotal1) as LoanTotal FROM (
	            select CASE WHEN {(account.Direction ? 1 : 0)}=0 and B.initotal+B.BorrowTotal-B.LoanTotal>0 THEN B.initotal+B.BorrowTotal-B.LoanTotal else 0 end as BorrowTotal,
		               CASE WHEN {(account.Direction ? 1 : 0)}=0 and B.initotal+B.BorrowTotal-B.LoanTotal<0 THEN -(B.initotal+B.BorrowTotal-B.LoanTotal) else 0 end as LoanTotal,
		               CASE WHEN {(account.Direction ? 1 : 0)}=1 and B.initotal+B.LoanTotal-B.BorrowTotal>0 THEN B.initotal+B.LoanTotal-B.BorrowTotal else 0 end as LoanTotal1,
		               CASE WHEN {(account.Direction ? 1 : 0)}=1 and B.initotal+B.LoanTotal-B.BorrowTotal<0 THEN -(B.initotal+B.LoanTotal-B.BorrowTotal) else 0 end as BorrowTotal1 
	            from (
        
                    SELECT {sbGroup} ,SUM(IniTotal) initotal,SUM(BorrowTotal) as BorrowTotal,SUM(LoanTotal) as  LoanTotal FROM 
		                (
		                    select {sbGroup} ,SUM({(isSameYearQuery ? "IniTotal" : "YearTotal")}) initotal,0 as BorrowTotal,0 as  LoanTotal from Ac_Bas_Finance_Init_Item 
		                    where {sWhere}
		                    group by {sbGroup}
		                    union all
		                    select {sbGroup}, 0 as initotal,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item b
		                    inner join Ac_Bill_Voucher_Index a on a.Id=b.Mid
		                    where {sbVoucherWhere.ToString()}
		                    group by {sbGroup}
                    )  t GROUP BY {sbGroup}

	             ) B 
            ) c ";
            VoucherData voucherData = DbManger.Ado.SqlQuerySingle<VoucherData>(sql);
            if (voucherData == null)
            {
                return 0;
            }
            //借取借，贷取贷
            return atypeRow.ValueRule == ReportValueSource.BalanceEndingOfSelectedAccountsByBaseDepartmentItemGroup ? voucherData.BorrowTotal : voucherData.LoanTotal;
        }
        /// <summary>
        /// 报表数据处理
        /// </summary>
        private void ReportDataProcessing()
        {
            //年初数据 自动取，本年累计，不含当年）
            dataIniList = GetFinanceInitData();
            //上年结转
            dataBeforeList = new List<VoucherData>();
            // Vouchers through DateEnd inclusive, with no lower date bound, feed the end columns.
            dataAfterList = GetVoucherData(par.DateEnd, true);
            // Previous-period totals are only needed by the monthly adjustment columns.
            if (par.DisplayMode == 1)
            {
                //月查询2
                dataIniVoucherList = GetVoucherData(queryIniTotalEndDate, true);
            }
            // Vouchers before the year start matter only when the year is later than the opening
            // year; otherwise dataBeforeList stays empty.
            if (isSameYearQuery)
            {
                dataBeforeList = GetVoucherData(queryYearStartDate, false);
            }
            // Both output lists are recreated on every call, so a second GetList does not append
            // to the first result.
            result = new List<ReportBalanceSheetDto>();
            resultDetails = new List<ReportBalanceSheetDetailDto>();
            //这里返回的是格式化好的列，只需要设置值就行了
            foreach (var parRow in indexBalanceModel.OrderBy(p => p.LineNumber1))
            {
                // Adjustment columns take their formula type from EndTotal1 and EndTotal2. Formula
                // cells read result[n − 1] for line n, so LineNumber1 values must run 1, 2, 3
                // without gaps for positions to match.
                var resultTotalRow = new ReportBalanceSheetDto()
                {
                    Id = parRow.Id,
                    Sid = currentPeriod.Sid,
                    FYear = currentPeriod.FYear,
                    FMonth = currentPeriod.FMonth,
                    ItemName1 = parRow.ItemName1,
                    LineNumber1 = parRow.LineNumber1,
                    ItemName2 = parRow.ItemName2,
                    LineNumber2 = parRow.LineNumber2,
                    BeginTotal1ColumnType = parRow.BeginTotal1,
                    BeginTotalIni1ColumnType = parRow.EndTotal1,
                    EndTotal1ColumnType = parRow.EndTotal1,
                    BeginTotal2ColumnType = parRow.BeginTotal2,
                    BeginTotalIni2ColumnType = parRow.EndTotal2,
                    EndTotal2ColumnType = parRow.EndTotal2
                };
                // Adjustment columns are computed only in monthly mode; otherwise BeginTotalIni1
                // and BeginTotalIni2 keep their default.
                if (par.DisplayMode == 1)
                {
                    resultTotalRow.BeginTotalIni1 = GetCellValue(parRow, ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry, parRow.EndTotal1);
                    resultTotalRow.BeginTotalIni2 = GetCellValue(parRow, ReportColumnType.LastYearTotalAfterAdjustmentEntries, parRow.EndTotal2);
                }
                // Cells of one row do not depend on each other; only Formula cells read other
                // rows, and only earlier ones.
                resultTotalRow.BeginTotal1 = GetCellValue(parRow, ReportColumnType.BalanceAtTheEndOfLastYear, parRow.BeginTotal1);
                resultTotalRow.EndTotal1 = GetCellValue(parRow, ReportColumnType.BalanceAtTheEndOfThisYear, parRow.EndTotal1);
                resultTotalRow.BeginTotal2 = GetCellValue(parRow, ReportColumnType.TotalOfLastYearPreAdjustmentEntry, parRow.BeginTotal2);
                resultTotalRow.EndTotal2 = GetCellValue(parRow, ReportColumnType.ThisYearCumulativeTotalBeforeAdjustmentEntries, parRow.EndTotal2);
                result.Add(resultTotalRow);
            }
        }
        /// <summary>
        /// 计算单元格值
        /// </summary>
        /// <param name="parRow">报表主行信息</param>
        /// <param name="columnType">列类型</param>
        /// <param name="formulaType">公式类型</param>
        /// <returns>返回结果</returns>
        private decimal GetCellValue(Ac_Report_Balance_Sheet_Index_Db parRow, ReportColumnType columnType, ReportFormulaType formulaType)
        {
            // A cell without a formula type is 0.
            if (formulaType == ReportFormulaType.None)
            {
                return 0;
            }
            // Item cell: sum over the formula accounts registered for this line and column, each
            // added or subtracted according to its Operator.
            if (formulaType == ReportFormulaType.Item)
            {
                var itemTotal = 0m;
                var details = 0m;
                var key = columnType.ToString();
                // Adjustment columns have no formula rows of their own and reuse those of the end
                // column on the same side.
                if (columnType == ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry)
                {
                    key = "EndTotal1";
                }
                if (columnType == ReportColumnType.LastYearTotalAfterAdjustmentEntries)
                {
                    key = "EndTotal2";
                }
                // No formulas for the key means no iterations and a cell value of 0.
                foreach (var atypeRow in dicAllFormula[parRow.Id.ToString() + key])
                {
                    details = 0m;
                    var resultDetailsRow = new ReportBalanceSheetDetailDto()
                    {
                        Mid = atypeRow.Mid,
                        Operator = atypeRow.Operator,
                        ColumnType = atypeRow.ColumnType,
                        Aid = atypeRow.Aid,
                        UserCode = atypeRow.UserCode,
                        FullName = atypeRow.FullName
                    };
                    // Detail rows of adjustment columns are relabelled with the adjustment type,
                    // so they stay apart from the end-column details built from the same formulas.
                    if (columnType == ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry)
                    {
                        resultDetailsRow.ColumnType = ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry;
                    }
                    if (columnType == ReportColumnType.LastYearTotalAfterAdjustmentEntries)
                    {
                        resultDetailsRow.ColumnType = ReportColumnType.LastYearTotalAfterAdjustmentEntries;
                    }
                    // Department/item-group rules skip the in-memory lists and
                    // DirectionTotalProcessing, because the SQL helpers already return a
                    // non-negative side total.
                    if (atypeRow.ValueRule == ReportValueSource.BalanceEndingOfSelectedAccountsByBaseDepartmentItemGroup ||
                        atypeRow.ValueRule == ReportValueSource.BalanceEndingOfSelectedAccountsByReportDepartmentItemGroup)
                    {
                        if (columnType == ReportColumnType.BalanceAtTheEndOfLastYear || columnType == ReportColumnType.TotalOfLastYearPreAdjustmentEntry)
                        {
                            //期初
                            details += GetCheckBeginTotal(atypeRow);
                        }
                        else if (columnType == ReportColumnType.BalanceAtTheEndOfThisYear || columnType == ReportColumnType.ThisYearCumulativeTotalBeforeAdjustmentEntries)
                        {
                            //期末
                            details += GetCheckEndTotal(atypeRow, false);
                        }
                        else if (columnType == ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry || columnType == ReportColumnType.LastYearTotalAfterAdjustmentEntries)
                        {
                            //年初数
                            details += GetCheckEndTotal(atypeRow, true);
                        }
                        resultDetailsRow.Total = details;
                        resultDetails.Add(resultDetailsRow);
                        // Operator Add adds the amount; any other operator subtracts it.
                        itemTotal += atypeRow.Operator == ReportOperator.Add ? details : -details;
                        continue;
                    }
                    // Monthly adjustment columns: opening balance plus all vouchers up to the end
                    // of the previous period, then the value rule.
                    if (par.DisplayMode == 1)
                    {
                        if (columnType == ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry || columnType == ReportColumnType.LastYearTotalAfterAdjustmentEntries)
                        {
                            //年初数
                            if (atypeRow.IsParent)
                            {
                                // Each leaf's IniTotal is summed with its sign flipped when the
                                // leaf's direction differs from the parent's: a debit parent with
                                // a debit leaf of 500 and a credit leaf of 200 gives 300.
                                details += dataIniList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => p.Direction == atypeRow.Direction ? p.IniTotal : -p.IniTotal);
                            }
                            else
                            {
                                // A leaf takes IniTotal as stored, or 0 when it has no row.
                                details += dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.IniTotal ?? 0;
                            }
                            if (atypeRow.IsParent)
                            {
                                // Voucher movement of the leaves in the parent's direction, via
                                // calculation.
                                details += dataIniVoucherList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => calculation(p, atypeRow));
                            }
                            else
                            {
                                details += calculation(dataIniVoucherList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? (new VoucherData()), atypeRow);
                            }
                            // The value rule turns the signed balance into the reported amount.
                            details = DirectionTotalProcessing(atypeRow, details);
                            resultDetailsRow.Total = details;
                            resultDetails.Add(resultDetailsRow);
                            itemTotal += atypeRow.Operator == ReportOperator.Add ? details : -details;
                            continue;
                        }
                    }
                    // Begin columns: with isSameYearQuery, IniTotal plus vouchers before the year
                    // start; otherwise YearTotal alone. A debit leaf with IniTotal 1000 and
                    // earlier vouchers of debit 300 and credit 100 gives 1200 when
                    // isSameYearQuery.
                    if (columnType == ReportColumnType.BalanceAtTheEndOfLastYear || columnType == ReportColumnType.TotalOfLastYearPreAdjustmentEntry)
                    {
                        //年初余额
                        if (atypeRow.IsParent)
                        {
                            // A parent uses the same column choice per leaf, with the direction
                            // flip as above.
                            details += dataIniList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => isSameYearQuery ? (p.Direction == atypeRow.Direction ? p.IniTotal : -p.IniTotal) : p.Direction == atypeRow.Direction ? p.YearTotal : -p.YearTotal);
                        }
                        else
                        {
                            details += (isSameYearQuery ? dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.IniTotal : dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.YearTotal) ?? 0;
                        }
                        //如果不是本年第一个会计期间，需要从本年1月开始计算
                        if (isSameYearQuery)
                        {
                            // Without isSameYearQuery this is skipped, and dataBeforeList would be
                            // empty anyway.
                            if (atypeRow.IsParent)
                            {
                                details += dataBeforeList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => calculation(p, atypeRow));
                            }
                            else
                            {
                                details += calculation(dataBeforeList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? (new VoucherData()), atypeRow);
                            }
                        }
                        // The value rule is applied after the voucher part is added, so the sign
                        // test sees the full balance.
                        details = DirectionTotalProcessing(atypeRow, details);
                        resultDetailsRow.Total = details;
                        resultDetails.Add(resultDetailsRow);
                        itemTotal += atypeRow.Operator == ReportOperator.Add ? details : -details;
                    }
                    else if (columnType == ReportColumnType.BalanceAtTheEndOfThisYear || columnType == ReportColumnType.ThisYearCumulativeTotalBeforeAdjustmentEntries)
                    {
                        //期末6 当月累计 本月累计+本月发生额+年初余额
                        if (atypeRow.IsParent)
                        {
                            // End columns start from IniTotal, not YearTotal, then add every
                            // voucher in dataAfterList.
                            details += dataIniList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => p.Direction == atypeRow.Direction ? p.IniTotal : -p.IniTotal);
                        }
                        else
                        {
                            details += dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.IniTotal ?? 0;
                        }
                        if (atypeRow.IsParent)
                        {
                            // Movements through DateEnd summed over the parent's leaves in the
                            // parent's direction.
                            details += dataAfterList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => calculation(p, atypeRow));
                        }
                        else
                        {
                            details += calculation(dataAfterList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? (new VoucherData()), atypeRow);
                        }
                        // Same value rule as for the other columns.
                        details = DirectionTotalProcessing(atypeRow, details);
                        resultDetailsRow.Total = details;
                        resultDetails.Add(resultDetailsRow);
                        itemTotal += atypeRow.Operator == ReportOperator.Add ? details : -details;
                    }
                }
                // Sum of all formula accounts after their operators.
                return itemTotal;
            }
            // Formula cell: an expression over earlier lines of the same column, with a letter per
            // column.
            if (formulaType == ReportFormulaType.Formula)
            {
                // Holds the column's prefix letter, formula text, item name and column name, used
                // for parsing and for the error message.
                dynamic o = new ExpandoObject();
                if (columnType == ReportColumnType.BalanceAtTheEndOfLastYear)
                {
                    // Prefix C with the first side's begin formula.
                    o.prefix = "C";
                    o.formulaText = parRow.BeginTotal1Formula;
                    o.itemName = parRow.ItemName1;
                    o.columnName = "年初余额";
                }
                else if (columnType == ReportColumnType.BalanceAtTheEndOfThisYear || columnType == ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry)
                {
                    // End and adjustment columns of the first side share prefix D and
                    // EndTotal1Formula; only the column name in errors differs.
                    o.prefix = "D";
                    o.formulaText = parRow.EndTotal1Formula;
                    o.itemName = parRow.ItemName1;
                    o.columnName = columnType == ReportColumnType.BalanceAtTheEndOfThisYear ? "期末余额" : "期初余额";
                }
                else if (columnType == ReportColumnType.TotalOfLastYearPreAdjustmentEntry)
                {
                    // Prefix G with the second side's begin formula.
                    o.prefix = "G";
                    o.formulaText = parRow.BeginTotal2Formula;
                    o.itemName = parRow.ItemName2;
                    o.columnName = "年初余额";
                }
                else if (columnType == ReportColumnType.ThisYearCumulativeTotalBeforeAdjustmentEntries || columnType == ReportColumnType.LastYearTotalAfterAdjustmentEntries)
                {
                    // End and adjustment columns of the second side share prefix H and
                    // EndTotal2Formula.
                    o.prefix = "H";
                    o.formulaText = parRow.EndTotal2Formula;
                    o.itemName = parRow.ItemName2;
                    o.columnName = columnType == ReportColumnType.ThisYearCumulativeTotalBeforeAdjustmentEntries ? "期末余额" : "期初余额";
                }
                // Only lines above the current one may be referenced, since only they are already
                // in result.
                o.startIndex = 1;
                o.endIndex = parRow.LineNumber1 - 1;
                // Spaces are removed before splitting and before compiling.
                string str = o.formulaText.Replace(" ", String.Empty);
                o.itemName = o.itemName.Trim();
                string errorMessage = String.Empty;
                // A term is valid if it contains the prefix letter, in either case, followed by a
                // digit anywhere in it.
                Regex regex = new Regex("[" + o.prefix + @"]\d", RegexOptions.IgnoreCase);
                int rowIndex = 0;
                List<int> dicNeedIndex = new List<int>();
                // The loop variable named result hides the field only inside this loop; after the
                // loop, result is the field list again. D1+D2-D3 gives terms D1, D2 and D3. A
                // leading sign produces an empty first term, which fails the pattern.
                foreach (var result in str.Split(new string[] { "+", "-" }, StringSplitOptions.None))
                {
                    if (!regex.IsMatch(result))
                    {
                        errorMessage += "【" + result + "】格式错误";
                        continue;
                    }
                    // The line number is everything after the first character.
                    rowIndex = int.Parse(result.Substring(1));
                    if (rowIndex < o.startIndex || rowIndex > o.endIndex)
                    {
                        errorMessage = errorMessage + "【" + result + "】行号超范围";
                        continue;
                    }
                    // A line referenced twice is bound only once.
                    if (!dicNeedIndex.Contains(rowIndex))
                    {
                        dicNeedIndex.Add(rowIndex);
                    }
                }
                // All term errors are gathered first and then thrown together with the line, item,
                // column and formula; GetList returns that text as the error message.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw new Exception(String.Format("行号 {0}, 项目【{1}】，列【{2}】\r\n 公式：{3}\r\n 错误信息：{4}", parRow.LineNumber1, o.itemName, o.columnName, str, errorMessage));
                }
                var ec = new ExpressionContext();
                decimal anotherTotal = 0m;
                foreach (var item in dicNeedIndex)
                {
                    // From the earlier row, take the field of the same column as the cell being
                    // computed.
                    if (columnType == ReportColumnType.BalanceAtTheEndOfLastYear)
                    {
                        anotherTotal = result[item - 1].BeginTotal1;
                    }
                    else if (columnType == ReportColumnType.BalanceAtTheEndOfThisYear)
                    {
                        anotherTotal = result[item - 1].EndTotal1;
                    }
                    else if (columnType == ReportColumnType.TotalOfLastYearPreAdjustmentEntry)
                    {
                        anotherTotal = result[item - 1].BeginTotal2;
                    }
                    else if (columnType == ReportColumnType.ThisYearCumulativeTotalBeforeAdjustmentEntries)
                    {
                        anotherTotal = result[item - 1].EndTotal2;
                    }
                    else if (columnType == ReportColumnType.BalanceLastYearEndAfterAdjustmentEntry)
                    {
                        anotherTotal = result[item - 1].BeginTotalIni1;
                    }
                    if (columnType == ReportColumnType.LastYearTotalAfterAdjustmentEntries)
                    {
                        anotherTotal = result[item - 1].BeginTotalIni2;
                    }
                    ec.Variables.Add(String.Format("{0}{1}", o.prefix, item), anotherTotal);
                }
                // Flee compiles the cleaned formula text with the variables bound above and
                // returns its decimal value.
                anotherTotal = ec.CompileGeneric<decimal>(str).Evaluate();
                return anotherTotal;
            }
            // Any other formula type yields 0.
            return 0;
        }
        /// <summary>
        /// 是否需要校验部门
        /// </summary>
        /// <param name="atypeRow">科目余额</param>
        private bool IsCheckValue(AtypeFormula atypeRow)
        {
            // True only for the two department/item-group value rules.
            return checkValue.Contains(atypeRow.ValueRule);
        }
        /// <summary>
        /// 方向基呾处理
        /// </summary>
        /// <param name="atypeRow">科目</param>
        /// <param name="value">金额</param>
        private decimal DirectionTotalProcessing(AtypeFormula atypeRow, decimal value)
        {
            // BalanceEndingOfSelectedAccounts keeps the signed balance. Other rules return a
            // non-negative amount: PositiveBalanceOfTheBalanceOfTheSelectedAccount keeps the
            // debit-side amount, and any other rule keeps the credit-side amount. A credit account
            // at −40 gives 40 or 0; a debit account at 70 gives 70 or 0; at −25 it gives 0 or 25.
            if (atypeRow.ValueRule == ReportValueSource.BalanceEndingOfSelectedAccounts)
            {
                return value;
            }
            //处理方向基准 方向基准：借方、方向基准：贷方
            if (atypeRow.Direction)
            {
                //方向为贷
                return value < 0 ?
                    (atypeRow.ValueRule == ReportValueSource.PositiveBalanceOfTheBalanceOfTheSelectedAccount ? -value : 0)
                    : (atypeRow.ValueRule == ReportValueSource.PositiveBalanceOfTheBalanceOfTheSelectedAccount ? 0 : value);
            }
            else
            {
                //方向为借
                return value < 0 ? (atypeRow.ValueRule == ReportValueSource.PositiveBalanceOfTheBalanceOfTheSelectedAccount ? 0 : -value) :
                    (atypeRow.ValueRule == ReportValueSource.PositiveBalanceOfTheBalanceOfTheSelectedAccount ? value : 0);
            }
        }
    }
}
