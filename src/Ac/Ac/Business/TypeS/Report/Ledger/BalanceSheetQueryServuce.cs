/*
 * Builds balance sheet rows for one accounting period from a stored template. GetList checks in
 * turn that the period cache has data, that the queried period exists and that a template exists,
 * and stops with a message at the first failure. It then sets instance fields in a fixed order:
 * account data, then formulas keyed by row and column, then balances and voucher sums.
 * ReportDataProcessing fills each template row's four cells in line order, and constant cells read
 * earlier rows from result. Each call overwrites all of these fields, and any exception is
 * returned as a failed result carrying its message.
 */
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Cache;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.FormulaReport;
using Ac.Model.Report.Template;
using Models;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 资产负债表
    /// </summary>
    public class BalanceSheetQueryServuce : IBalanceSheetQueryService
    {
        #region 变量

        /// <summary>
        /// 是否开账
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// 查询参数
        /// </summary>
        private FormulaReportQueryParams par;

        /// <summary>
        /// 查询期间所在会计年度晚于开始使用期间所在会计年度
        /// </summary>
        private bool isSameYearQuery;

        /// <summary>
        /// 查询年度开始日期
        /// </summary>
        private DateTime queryYearStartDate;

        /// <summary>
        /// 模版Id
        /// </summary>
        private long templateId;

        /// <summary>
        /// 当前期间数据
        /// </summary>
        private Ac_Bas_Period_Db currentPeriod;

        /// <summary>
        /// 模版数据
        /// </summary>
        private List<Ac_Report_Balance_Sheet_Index_Db> indexBalanceModel;

        /// <summary>
        /// 所有公式数据
        /// </summary>
        private ILookup<string, AtypeFormula> dicAllFormula;

        /// <summary>
        /// 所有科目数据
        /// </summary>
        private Dictionary<int, AccountInfo> dicAllAtype;
        /// <summary>
        /// Accounts with SonNum &gt; 0, keyed by Id. GetAccountInfo fills each entry's ChildNodeIds
        /// with the leaf accounts under it, and formula evaluation reads it whenever a formula
        /// targets a parent account.
        /// </summary>
        private Dictionary<int, AccountInfo> dicParentAtype;

        /// <summary>
        /// 分组计算所有科目
        /// </summary>
        private string allAtypeId;

        /// <summary>
        /// 期初数据
        /// </summary>
        private List<IniData> dataIniList;

        /// <summary>
        /// 查询年份开始到查询期间的数据总和
        /// </summary>
        private List<VoucherData> dataBeforeList;

        /// <summary>
        /// 查询期间范围内数据
        /// </summary>
        private List<VoucherData> dataAfterList;

        /// <summary>
        /// 结果
        /// </summary>
        private List<ReportBalanceSheetDto> result;

        /// <summary>
        /// 方向算法
        /// </summary>
        private Func<VoucherData, AtypeFormula, decimal> calculation = (VoucherData voucher, AtypeFormula atypeRow) =>
        {
            // Nets one account's voucher sums in the formula account's direction. With BorrowTotal
            // 300 and LoanTotal 500, Direction true gives 500 - 300 = 200 and Direction false
            // gives -200.
            return atypeRow.Direction ? (voucher.LoanTotal - voucher.BorrowTotal) : (voucher.BorrowTotal - voucher.LoanTotal);
        };

        /// <summary>
        /// 取数规则
        /// </summary>
        private ReportValueSource[] checkValue = new ReportValueSource[] { ReportValueSource.CheckBeginTotal, ReportValueSource.CheckEndTotal };

        #endregion

        #region 公共方法区

        /// <summary>
        /// 获取资产负债表数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public ObjResult<List<ReportBalanceSheetDto>> GetList(FormulaReportQueryParams par)
        {
            // Every query and every constant formula check below runs inside this try, so a thrown
            // exception reaches the caller only as an error message.
            try
            {
                // Kept in a field because the SQL builders read Sid, DateEnd and
                // IncludeUnbookkeptVouchers from it rather than taking parameters.
                this.par = par;
                //1. 初始化数据
                //检查开账
                Ac_Bas_Period_Cache cachePeriod = CachePeriod.GetData(par.Sid);
                // The data set counts as opened only when the period cache holds data for this
                // Sid.
                isOpen = cachePeriod != null;

                if (!isOpen)
                {
                    return new ObjResult<List<ReportBalanceSheetDto>>("系统未开账!");
                }

                //查询期间
                currentPeriod = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FbeginData == par.DateStart && p.FEndData == par.DateEnd).First();
                // The period's begin and end must equal DateStart and DateEnd exactly, so a range
                // that spans several periods matches no row and is rejected here.
                if (currentPeriod == null)
                {
                    return new ObjResult<List<ReportBalanceSheetDto>>("查询期间不存在!");
                }

                //获取模版数据
                indexBalanceModel = DbManger.GetList<Ac_Report_Balance_Sheet_Index_Db>(p => p.Sid == par.Sid);
                // Without at least one template row there is no TemplateId to read and no lines to
                // compute, so the method stops here.
                if (indexBalanceModel.Count == 0)
                {
                    return new ObjResult<List<ReportBalanceSheetDto>>("系统未设置该报表模板!");
                }
                //获取会计期间(最小年份)
                var period = PeriodService.GetStartUsingPeroidInfo(par.Sid);
                // When no start-using period is found, minYear is 0, so any real query year counts
                // as later than it.
                short minYear = period?.FYear ?? 0;

                // True when the query year is later than the first year in use. Example: start
                // year Y and query year Y+1 give true, and begin columns then add IniTotal to
                // vouchers dated before the query year. A query in year Y gives false, and begin
                // columns read YearTotal instead.
                isSameYearQuery = currentPeriod.FYear > minYear;

                //需要查询的年份范围
                queryYearStartDate = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FYear == currentPeriod.FYear && p.FMonth == 1).Select(p => p.FbeginData).First();

                //2. 计算所有公式值
                //2.1. 获取所有科目信息
                templateId = indexBalanceModel.Select(p => p.TemplateId).First();
                // Both loaders need templateId, and GetAtypeFormulaInfo looks up dicAllAtype, so
                // GetAccountInfo must run first.
                GetAccountInfo();

                //2.2. 获取所有公式信息
                GetAtypeFormulaInfo();

                // Reads every field set above and leaves the finished rows in result.
                ReportDataProcessing();
            }
            catch (Exception e)
            {
                // Covers database errors, missing dictionary keys and the formatted error message
                // thrown for a bad constant formula.
                return new ObjResult<List<ReportBalanceSheetDto>>(e.Message);
            }

            // Reached only when no early return or exception occurred, so result holds one row per
            // template line.
            return new ObjResult<List<ReportBalanceSheetDto>>(result);
        }

        #endregion

        #region 内部方法区

        /// <summary>
        /// 获取所有科目信息
        /// </summary>
        /// <returns></returns>
        private void GetAccountInfo()
        {
            //科目信息
            string sql = @" /*所有公式科目信息*/
                    SELECT a.Id,a.Direction, a.TypeId,a.SonNum ,a.CheckBtype,a.CheckDepartment,a.CheckEmployee,a.CheckPtype
                    INTO #tempAid FROM Ac_Bas_Account a JOIN (
	                    SELECT DISTINCT Aid FROM dbo.Ac_Report_Formula WHERE TemplateId = @parTemplateId
                    ) b  ON a.Id = b.Aid 

                    SELECT * FROM (
	                    /*公式父节点的所有子节点*/
	                    SELECT c.Id,c.TypeId,c.Direction,0 AS SonNum ,c.CheckBtype,c.CheckDepartment,c.CheckEmployee,c.CheckPtype
	                    FROM dbo.Ac_Bas_Account c JOIN #tempAid d 
	                    ON c.Sid = @parSid AND c.TypeId LIKE d.TypeId+'%' AND c.SonNum = 0 AND d.SonNum > 0
	                    UNION 
	                    /*子节点去重*/
	                    SELECT Id ,TypeId,Direction,SonNum,CheckBtype,CheckDepartment,CheckEmployee,CheckPtype FROM #tempAid
                    ) t ORDER BY t.TypeId
                    DROP TABLE #tempAid ";
            // Property names match the @parTemplateId and @parSid placeholders in the SQL above.
            var dicData = new { parTemplateId = templateId, parSid = par.Sid };
            // The query returns every account used by the template's formulas. For each parent
            // among them, it also returns every leaf account in this Sid whose TypeId starts with
            // the parent's TypeId, with SonNum set to 0. UNION drops identical rows, and the
            // output is ordered by TypeId.
            var accountData = DbManger.Ado.SqlQuery<AccountInfo>(sql, dicData);
            // Comma-separated Ids of leaf accounts only. It is pasted into the IN clauses of the
            // init-data and voucher queries, so parent accounts never get their own balances and
            // are summed from their leaves.
            allAtypeId = string.Join(",", accountData.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());

            // Keyed by account Id, so a repeated Id makes ToDictionary throw, and GetList reports
            // that as an error message.
            dicAllAtype = accountData.MappingList<AccountInfo>().ToDictionary(p => p.Id, p => p);
            dicParentAtype = new Dictionary<int, AccountInfo>();

            // TypeId prefix matching finds each parent's leaves. Example: parent TypeId 1122 picks
            // up leaves 112201 and 112202, but not 1123.
            foreach (var item in accountData.Where(p => p.SonNum > 0))
            {
                //与它科目类别相等并且级次比它大的科目
                item.ChildNodeIds = accountData.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(item.TypeId)).Select(p => p.Id).ToArray();
                // Each parent Id may appear only once, because Add throws on a duplicate key.
                dicParentAtype.Add(item.Id, item);
            }
        }

        /// <summary>
        /// 获取所有公式
        /// </summary>
        /// <returns></returns>
        private void GetAtypeFormulaInfo()
        {
            // One row per formula term. Mid is the template row Id, ColumnType names the column,
            // Operator sets the sign, Aid is the account and ValueRule is the take-value rule.
            string sql = @"SELECT  Mid, ColumnType, Operator, Aid, ValueRule FROM Ac_Report_Formula WHERE TemplateId = @parTemplateId";
            var dicData = new { parTemplateId = templateId };
            var atypeFormulaList = DbManger.Ado.SqlQuery<AtypeFormula>(sql, dicData);
            atypeFormulaList.ForEach(x =>
            {
                // Copies the account's direction and parent flag onto the term so later sums need
                // no second lookup. An Aid missing from dicAllAtype throws here.
                x.Direction = dicAllAtype[x.Aid].Direction;
                x.IsParent = dicAllAtype[x.Aid].SonNum > 0;
            });

            // The key is Mid followed by the ColumnType name, for example row 15 with EndTotal1
            // gives 15EndTotal1. GetCellValue builds the same string, and a cell with no terms
            // gets an empty group that sums to 0.
            dicAllFormula = atypeFormulaList.ToLookup(p => p.Mid + p.ColumnType.ToString());
        }

        /// <summary>
        /// 获取所有财务初始化数据
        /// </summary>
        /// <returns></returns>
        private List<IniData> GetFinanceInitData()
        {
            // Totals YearTotal and IniTotal for each leaf account and drops accounts where both
            // totals are zero. Those accounts later read as missing and count as 0.
            string sql = $@"SELECT * FROM (
	                SELECT Aid,SUM(YearTotal)YearTotal, SUM(IniTotal)IniTotal 
	                FROM dbo.Ac_Bas_Finance_Init 
	                WHERE Sid = {par.Sid} AND Aid IN ({allAtypeId})
                    GROUP BY Aid
                    ) t WHERE t.YearTotal <> 0 OR t.IniTotal <> 0";
            var iniData = DbManger.Ado.SqlQuery<IniData>(sql);
            iniData.ForEach(x =>
            {
                // Each row's direction is compared with the formula account's direction when a
                // parent sums its leaves.
                x.Direction = dicAllAtype[x.Aid].Direction;
            });
            return iniData;
        }

        /// <summary>
        /// 根据科目范围获取数据
        /// </summary>
        /// <param name="endDate"></param>
        /// <param name="LessThanOrEqual">是否查询小于等于结束时间的数据</param>
        private List<VoucherData> GetVoucherData(DateTime endDate, bool LessThanOrEqual)
        {
            // The end date is inclusive when LessThanOrEqual is true and strict otherwise. Only
            // BillState 3, or 0 and 3 when unbookkept vouchers are included, and RedState 0 are
            // counted, for leaf accounts only. There is no start date, so all earlier vouchers are
            // included.
            string whereSql = $"  a.Sid = {par.Sid} AND a.BillDate {(LessThanOrEqual ? " <= " : " < ")} '{endDate.Format("yyyy-MM-dd")}' "
                + $"AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")}"
                + $" AND a.RedState = 0  AND b.Aid IN ({allAtypeId}) ";
            // Sums BorrowTotal and LoanTotal over voucher items for each account, joining items to
            // their voucher header through Mid.
            string sql = $@"
                    SELECT b.Aid,SUM(BorrowTotal)BorrowTotal, SUM(LoanTotal)LoanTotal   FROM 
                    dbo.Ac_Bill_Voucher_Index a 
                    JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                    WHERE {whereSql} 
                    GROUP BY b.Aid ";

            var voucherData = DbManger.Ado.SqlQuery<VoucherData>(sql);
            voucherData.ForEach(x =>
            {
                // Stamped for the same direction comparisons as the init data.
                x.Direction = dicAllAtype[x.Aid].Direction;
            });
            return voucherData;
        }

        /// <summary>
        /// 根据辅助核算取数
        /// </summary>
        /// <param name="atypeRow"></param>
        /// <returns></returns>
        private decimal GetCheckEndTotal(AtypeFormula atypeRow)
        {
            // Only the CheckBeginTotal and CheckEndTotal rules are computed per check dimension.
            // Any other rule gives 0.
            if (!IsCheckValue(atypeRow))
            {
                return 0;
            }

            // An account outside the loaded set contributes nothing instead of throwing.
            if (!dicAllAtype.ContainsKey(atypeRow.Aid))
            {
                return 0;
            }

            AccountInfo accountInfo = dicAllAtype[atypeRow.Aid];
            // With no check flag set there is nothing to group by, so the value is 0. This guard
            // also keeps groupSql from being empty below.
            if (!accountInfo.CheckBtype && !accountInfo.CheckDepartment && !accountInfo.CheckEmployee && !accountInfo.CheckPtype)
            {
                return 0;
            }

            //科目条件
            StringBuilder whereStrb = new StringBuilder(1000);
            whereStrb.Append(" Aid ");
            // A leaf filters on its own Id. A parent filters on its leaf Ids, which needs its
            // entry in dicParentAtype.
            if (accountInfo.SonNum == 0)
            {
                whereStrb.Append($" = {accountInfo.Id}");
            }
            else
            {
                whereStrb.Append($" IN ({string.Join(",", dicParentAtype[accountInfo.Id].ChildNodeIds)})");
            }

            // Each active dimension keeps only rows with an Id above 0 for it, so rows without
            // that dimension assigned are left out.
            if (accountInfo.CheckBtype)
            {
                whereStrb.Append(" AND Bid > 0");
            }

            if (accountInfo.CheckDepartment)
            {
                whereStrb.Append(" AND Did > 0");
            }
            if (accountInfo.CheckEmployee)
            {
                whereStrb.Append(" AND Eid > 0");
            }
            if (accountInfo.CheckPtype)
            {
                whereStrb.Append(" AND Pid > 0");
            }
            //根据辅助核算推出sql
            //1. 分组sql
            string empStr = string.Empty;
            // Builds the GROUP BY list from the active flags. CheckBtype plus CheckEmployee gives
            // " Bid, Eid,", and removing the last character strips the trailing comma. At least
            // one flag is set, so the string is never empty.
            string groupSql = $"{(accountInfo.CheckBtype ? " Bid," : empStr)}{(accountInfo.CheckDepartment ? " Did," : empStr)}{(accountInfo.CheckEmployee ? " Eid," : empStr)}{(accountInfo.CheckPtype ? " Pid," : empStr)}";
            groupSql = groupSql.Remove(groupSql.Length - 1);
            //2. where条件
            string whereSql = whereStrb.ToString();

            //3. 查询期间内的凭证
            StringBuilder cdtionStrb = new StringBuilder(500);
            // Covers vouchers dated up to and including DateEnd, with no lower bound, so init
            // items plus these movements give the closing position.
            cdtionStrb.Append($" a.Sid = {par.Sid}  AND a.BillDate <= '{par.DateEnd.Format("yyyy-MM-dd")}'");
            cdtionStrb.Append($" AND a.BillState {(par.IncludeUnbookkeptVouchers ? "in (0,3) " : "  = 3 ")}");
            // The appended filter starts with " Aid", which supplies the space after AND.
            cdtionStrb.Append(" AND a.RedState = 0  AND");
            cdtionStrb.Append(whereSql);

            //取期初数据和本期发生额
            string tempSql = $@"
SELECT SUM(c.BorrowTotal+c.BorrowTotal1) as BorrowTotal,SUM(c.LoanTotal+c.LoanTotal1) as LoanTotal FROM (
	select CASE WHEN {(accountInfo.Direction ? 1 : 0)}=0 and B.initotal+B.BorrowTotal-B.LoanTotal>0 THEN B.initotal+B.BorrowTotal-B.LoanTotal else 0 end as BorrowTotal,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=0 and B.initotal+B.BorrowTotal-B.LoanTotal<0 THEN -(B.initotal+B.BorrowTotal-B.LoanTotal) else 0 end as LoanTotal,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=1 and B.initotal+B.LoanTotal-B.BorrowTotal>0 THEN B.initotal+B.LoanTotal-B.BorrowTotal else 0 end as LoanTotal1,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=1 and B.initotal+B.LoanTotal-B.BorrowTotal<0 THEN -(B.initotal+B.LoanTotal-B.BorrowTotal) else 0 end as BorrowTotal1 
	from (
		select SUM(initotal) initotal,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal) LoanTotal from (
		select {groupSql},SUM(IniTotal) initotal,0 as BorrowTotal,0 as  LoanTotal from Ac_Bas_Finance_Init_Item 
		where {whereSql}
		group by {groupSql}
		union all
		select {groupSql},0 as initotal,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item b
		inner join Ac_Bill_Voucher_Index a on a.Id=b.Mid
		where {cdtionStrb.ToString()}
		group by {groupSql}
		) u group by {groupSql}
	 ) B 
) c ";

            // The query nets init plus movements separately for each group of dimension values,
            // then sends each group to one side. For Direction false, a positive net goes to
            // BorrowTotal and a negative one to LoanTotal. For Direction true the net uses Loan
            // minus Borrow. Example: two customers at +100 and -30 give BorrowTotal 100 and
            // LoanTotal 30.
            var iniData = DbManger.Ado.SqlQuerySingle<VoucherData>(tempSql);

            // A missing row counts as 0.
            if (iniData == null)
            {
                return 0;
            }

            // CheckEndTotal returns the summed LoanTotal side and CheckBeginTotal returns the
            // BorrowTotal side, whichever column the term sits in.
            if (atypeRow.ValueRule == ReportValueSource.CheckEndTotal)
            {
                return iniData.LoanTotal;
            }
            else
            {
                return iniData.BorrowTotal;
            }
        }

        /// <summary>
        /// 根据辅助核算取数
        /// </summary>
        /// <param name="atypeRow"></param>
        /// <returns></returns>
        private decimal GetCheckBeginTotal(AtypeFormula atypeRow)
        {
            // Uses the same guards, account filter and GROUP BY build as GetCheckEndTotal. Only
            // the period whose balance is netted differs.
            if (!IsCheckValue(atypeRow))
            {
                return 0;
            }

            if (!dicAllAtype.ContainsKey(atypeRow.Aid))
            {
                return 0;
            }

            AccountInfo accountInfo = dicAllAtype[atypeRow.Aid];
            if (!accountInfo.CheckBtype && !accountInfo.CheckDepartment && !accountInfo.CheckEmployee && !accountInfo.CheckPtype)
            {
                return 0;
            }

            //科目条件
            StringBuilder whereStrb = new StringBuilder(1000);
            whereStrb.Append(" Aid ");
            if (accountInfo.SonNum == 0)
            {
                whereStrb.Append($" = {accountInfo.Id}");
            }
            else
            {
                whereStrb.Append($" IN ({string.Join(",", dicParentAtype[accountInfo.Id].ChildNodeIds)})");
            }

            if (accountInfo.CheckBtype)
            {
                whereStrb.Append(" AND Bid > 0");
            }

            if (accountInfo.CheckDepartment)
            {
                whereStrb.Append(" AND Did > 0");
            }
            if (accountInfo.CheckEmployee)
            {
                whereStrb.Append(" AND Eid > 0");
            }
            if (accountInfo.CheckPtype)
            {
                whereStrb.Append(" AND Pid > 0");
            }
            //根据辅助核算推出sql
            //1. 分组sql
            string empStr = string.Empty;
            string groupSql = $"{(accountInfo.CheckBtype ? " Bid," : empStr)}{(accountInfo.CheckDepartment ? " Did," : empStr)}{(accountInfo.CheckEmployee ? " Eid," : empStr)}{(accountInfo.CheckPtype ? " Pid," : empStr)}";
            groupSql = groupSql.Remove(groupSql.Length - 1);
            //2. where条件
            string whereSql = whereStrb.ToString();

            // Filled by one of the two branches below.
            string tempSql = string.Empty;

            // When the query year is later than the start year, the year-start position is the
            // IniTotal of init items plus vouchers dated before the query year's first day.
            // Otherwise only the YearTotal of init items is used. Each dimension group is split by
            // side the same way as the closing query.
            if (isSameYearQuery)
            {
                //该情况条件与查询条件需要从初始化数据取数
                //3. 查询年度开始到查询期间内的凭证
                StringBuilder cdtionStrb = new StringBuilder(500);
                // A strict less-than excludes vouchers dated on the query year's first day itself.
                cdtionStrb.Append($" a.Sid = {par.Sid}  AND a.BillDate < '{queryYearStartDate.Format("yyyy-MM-dd")}'");
                cdtionStrb.Append($" AND a.BillState {(par.IncludeUnbookkeptVouchers ? "in (0,3) " : "  = 3 ")}");
                cdtionStrb.Append(" AND a.RedState = 0  AND");
                cdtionStrb.Append(whereSql);

                //取年初数据和年度开始期间发生额
                tempSql = $@"
SELECT SUM(BorrowTotal+BorrowTotal1) as BorrowTotal,SUM(LoanTotal+LoanTotal1) as LoanTotal FROM (
	select CASE WHEN {(accountInfo.Direction ? 1 : 0)}=0 and B.YearTotal+B.BorrowTotal-B.LoanTotal>0 THEN B.YearTotal+B.BorrowTotal-B.LoanTotal else 0 end as BorrowTotal,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=0 and B.YearTotal+B.BorrowTotal-B.LoanTotal<0 THEN -(B.YearTotal+B.BorrowTotal-B.LoanTotal) else 0 end as LoanTotal,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=1 and B.YearTotal+B.LoanTotal-B.BorrowTotal>0 THEN B.YearTotal+B.LoanTotal-B.BorrowTotal else 0 end as LoanTotal1,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=1 and B.YearTotal+B.LoanTotal-B.BorrowTotal<0 THEN -(B.YearTotal+B.LoanTotal-B.BorrowTotal) else 0 end as BorrowTotal1  
	from (
		select SUM(YearTotal) YearTotal,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal) LoanTotal from (
		select {groupSql},SUM(IniTotal) YearTotal,0 as BorrowTotal,0 as  LoanTotal from Ac_Bas_Finance_Init_Item 
		where {whereSql}
		group by {groupSql}
		union all
		select {groupSql},0 as YearTotal,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item b
		inner join Ac_Bill_Voucher_Index a on a.Id=b.Mid
		where {cdtionStrb.ToString()}
		group by {groupSql}
		) u group by {groupSql}
	 ) b
)c ";
            }
            else
            {
                //只从查询条件初始化数据取数
                tempSql = $@"
SELECT SUM(BorrowTotal+BorrowTotal1) as BorrowTotal,SUM(LoanTotal+LoanTotal1) as LoanTotal FROM (
	select CASE WHEN {(accountInfo.Direction ? 1 : 0)}=0 and B.YearTotal+B.BorrowTotal-B.LoanTotal>0 THEN B.YearTotal+B.BorrowTotal-B.LoanTotal else 0 end as BorrowTotal,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=0 and B.YearTotal+B.BorrowTotal-B.LoanTotal<0 THEN -(B.YearTotal+B.BorrowTotal-B.LoanTotal) else 0 end as LoanTotal,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=1 and B.YearTotal+B.LoanTotal-B.BorrowTotal>0 THEN B.YearTotal+B.LoanTotal-B.BorrowTotal else 0 end as LoanTotal1,
		   CASE WHEN {(accountInfo.Direction ? 1 : 0)}=1 and B.YearTotal+B.LoanTotal-B.BorrowTotal<0 THEN -(B.YearTotal+B.LoanTotal-B.BorrowTotal) else 0 end as BorrowTotal1  
	from (
		select SUM(YearTotal) YearTotal,0 as BorrowTotal,0 as  LoanTotal from Ac_Bas_Finance_Init_Item 
		where {whereSql}
		group by {groupSql}
	 ) b
)c";
            }

            // Returns one summed row, or null, which counts as 0.
            var iniData = DbManger.Ado.SqlQuerySingle<VoucherData>(tempSql);

            if (iniData == null)
            {
                return 0;
            }

            // The side is chosen the same way as in GetCheckEndTotal.
            if (atypeRow.ValueRule == ReportValueSource.CheckEndTotal)
            {
                return iniData.LoanTotal;
            }
            else
            {
                return iniData.BorrowTotal;
            }
        }

        /// <summary>
        /// 报表计算
        /// </summary>
        private void ReportDataProcessing()
        {
            //1.1 获取所有科目期初数据  Finish
            dataIniList = GetFinanceInitData();
            //1.2 获取分组查询年初到查询期间发生额 Finish
            dataBeforeList = new List<VoucherData>();
            //1.3 获取分组查询范围内数据 Finish
            dataAfterList = GetVoucherData(par.DateEnd, true);
            // Movements before the query year are loaded only when begin columns will add them.
            // Otherwise the list stays empty and unread.
            if (isSameYearQuery)
            {
                dataBeforeList = GetVoucherData(queryYearStartDate, false);
            }

            //2. 数据处理 获取数据业务逻辑
            //2.1 初始化结构数据
            result = new List<ReportBalanceSheetDto>();
            //2.2 公用数据获取完按行计算公式
            foreach (Ac_Report_Balance_Sheet_Index_Db item in indexBalanceModel.OrderBy(p => p.LineNumber1))
            {
                // Rows are processed in ascending LineNumber1, and constant cells read result[row
                // - 1]. This relies on line numbers running 1, 2, 3 and so on, so that result
                // position matches line number minus one.
                ReportBalanceSheetDto dto = new ReportBalanceSheetDto
                {
                    Sid = currentPeriod.Sid,
                    FYear = currentPeriod.FYear,
                    FMonth = currentPeriod.FMonth,
                    ItemName1 = item.ItemName1,
                    LineNumber1 = item.LineNumber1,
                    ItemName2 = item.ItemName2,
                    LineNumber2 = item.LineNumber2
                };

                // The template's formula type for each column decides how that cell is filled. The
                // columns run left to right, and constant cells in this row see only earlier rows.
                dto.BeginTotal1 = GetCellValue(item, ReportColumnType.BeginTotal1, item.BeginTotal1);
                dto.EndTotal1 = GetCellValue(item, ReportColumnType.EndTotal1, item.EndTotal1);
                dto.BeginTotal2 = GetCellValue(item, ReportColumnType.BeginTotal2, item.BeginTotal2);
                dto.EndTotal2 = GetCellValue(item, ReportColumnType.EndTotal2, item.EndTotal2);

                // Added only after all four cells are set, so later rows can refer to this one.
                result.Add(dto);
            }
        }

        /// <summary>
        /// 计算每个单元格的值
        /// </summary>
        /// <param name="columnType">取第几列的值</param>
        /// <param name="formulaType">第几列"应该是"的类型，公式、常量、空值</param>
        /// <returns></returns>
        private decimal GetCellValue(Ac_Report_Balance_Sheet_Index_Db parRow, ReportColumnType columnType, ReportFormulaType formulaType)
        {
            // Cells marked empty are 0 and need no formula lookup.
            if (formulaType == ReportFormulaType.空值)
            {
                return 0;
            }
            else if (formulaType == ReportFormulaType.公式)
            {
                decimal totalValue = 0;
                // Sums every formula term stored for this row and column. Each term adds or
                // subtracts its own value depending on Operator.
                foreach (var atypeRow in dicAllFormula[parRow.Id + columnType.ToString()])//计算单个单元格的值
                {
                    //根据列取值
                    decimal targetValue = 0;

                    // Check-dimension terms take their value from SQL and skip
                    // DirectionTotalProcessing. Begin columns go to GetCheckBeginTotal and end
                    // columns to GetCheckEndTotal.
                    if (atypeRow.ValueRule == ReportValueSource.CheckBeginTotal || atypeRow.ValueRule == ReportValueSource.CheckEndTotal)
                    {
                        if (columnType == ReportColumnType.BeginTotal1 || columnType == ReportColumnType.BeginTotal2)
                        {
                            targetValue += GetCheckBeginTotal(atypeRow);
                        }
                        else if (columnType == ReportColumnType.EndTotal1 || columnType == ReportColumnType.EndTotal2)
                        {
                            targetValue += GetCheckEndTotal(atypeRow);
                        }

                        // The continue below keeps these terms out of the balance-based code.
                        totalValue += atypeRow.Operator == ReportOperator.Add ? targetValue : -targetValue;

                        continue;
                    }

                    // A begin-column value is the opening amount plus, in a later year, the
                    // movements before that year. The side is then chosen by
                    // DirectionTotalProcessing.
                    if (columnType == ReportColumnType.BeginTotal1 || columnType == ReportColumnType.BeginTotal2)
                    {
                        //公式取年初
                        if (atypeRow.IsParent)
                        {
                            // A parent sums its leaves and flips the sign of any leaf whose
                            // direction differs from the parent's. Example: parent false, leaf A
                            // false with 500, leaf B true with 200 gives 500 - 200 = 300.
                            targetValue += dataIniList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p =>
                            {
                                return isSameYearQuery ? (p.Direction == atypeRow.Direction ? p.IniTotal : -p.IniTotal) :
                                (p.Direction == atypeRow.Direction ? p.YearTotal : -p.YearTotal);
                            });
                        }
                        else
                        {
                            //根据方向获取期初
                            targetValue += isSameYearQuery ? (dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.IniTotal ?? 0) :
                                (dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.YearTotal ?? 0);
                        }

                        // Brings the start-using balance forward to the query year's first day by
                        // adding every counted voucher dated earlier.
                        if (isSameYearQuery)
                        {
                            //公式取起始期间有
                            if (atypeRow.IsParent)
                            {
                                targetValue += dataBeforeList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p =>
                                        calculation(p, atypeRow));
                            }
                            else
                            {
                                // An account with no voucher rows falls back to a new VoucherData,
                                // so calculation still runs for it.
                                targetValue += calculation(dataBeforeList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? new VoucherData(), atypeRow);
                            }
                        }

                        // Reduces the net balance to the amount the term's ValueRule asks for,
                        // before Operator sets its sign.
                        targetValue = DirectionTotalProcessing(atypeRow, targetValue);

                        // Subtract terms reduce the cell total.
                        totalValue += atypeRow.Operator == ReportOperator.Add ? targetValue : -targetValue;
                    }
                    else if (columnType == ReportColumnType.EndTotal1 || columnType == ReportColumnType.EndTotal2)
                    {
                        //公式取起始到结束期间
                        if (atypeRow.IsParent)
                        {
                            // The closing value always starts from IniTotal, because dataAfterList
                            // holds every voucher up to DateEnd with no lower date bound.
                            targetValue += dataIniList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p =>
                                p.Direction == atypeRow.Direction ? p.IniTotal : -p.IniTotal);
                        }
                        else
                        {
                            // Same missing-row rule as the begin column: no init row counts as 0.
                            targetValue += dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.IniTotal ?? 0;
                        }
                        if (atypeRow.IsParent)
                        {
                            // Example: leaf Direction false with IniTotal 1000, BorrowTotal 400
                            // and LoanTotal 150 gives 1000 + 400 - 150 = 1250.
                            targetValue += dataAfterList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p =>
                                    calculation(p, atypeRow));
                        }
                        else
                        {
                            targetValue += calculation(dataAfterList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? new VoucherData(), atypeRow);
                        }

                        // The same side selection as begin columns applies to the closing balance.
                        targetValue = DirectionTotalProcessing(atypeRow, targetValue);

                        totalValue += atypeRow.Operator == ReportOperator.Add ? targetValue : -targetValue;
                    }
                }

                return totalValue;
            }
            else if (formulaType == ReportFormulaType.常量)
            {
                // A constant cell holds an expression over earlier rows of the same column, such
                // as D3+D5-D7. The column letters are C, D, G and H.
                dynamic dataDynamic = new ExpandoObject();
                if (columnType == ReportColumnType.BeginTotal1)
                {
                    dataDynamic.prefix = "C";
                    dataDynamic.formulaText = parRow.BeginTotal1Formula;
                    dataDynamic.itemName = parRow.ItemName1;
                    dataDynamic.columnName = "年初余额";
                }
                else if (columnType == ReportColumnType.EndTotal1)
                {
                    dataDynamic.prefix = "D";
                    dataDynamic.formulaText = parRow.EndTotal1Formula;
                    dataDynamic.itemName = parRow.ItemName1;
                    dataDynamic.columnName = "期末余额";
                }
                else if (columnType == ReportColumnType.BeginTotal2)
                {
                    dataDynamic.prefix = "G";
                    dataDynamic.formulaText = parRow.BeginTotal2Formula;
                    dataDynamic.itemName = parRow.ItemName2;
                    dataDynamic.columnName = "年初余额";
                }
                else if (columnType == ReportColumnType.EndTotal2)
                {
                    dataDynamic.prefix = "H";
                    dataDynamic.formulaText = parRow.EndTotal2Formula;
                    dataDynamic.itemName = parRow.ItemName2;
                    dataDynamic.columnName = "期末余额";
                }

                dataDynamic.startIndex = 1;
                dataDynamic.endIndex = parRow.LineNumber1 - 1;

                // Spaces are removed before the text is both split and compiled, so the two always
                // see the same expression.
                string sbText = dataDynamic.formulaText.Replace(" ", string.Empty);
                dataDynamic.itemName = dataDynamic.itemName.Trim();
                string smgInfo = string.Empty;

                // Matches the prefix letter followed by a digit anywhere in a term, ignoring case.
                Regex reg = new Regex("[" + dataDynamic.prefix + "]\\d", RegexOptions.IgnoreCase);
                int lineValue = 0;
                List<int> rows = new List<int>();
                // Splitting on + and - turns D3+D5-D7 into D3, D5 and D7, keeping operands only.
                foreach (var item in sbText.Split(new string[] { "+", "-" }, StringSplitOptions.None))
                {
                    if (!reg.IsMatch(item))
                    {
                        smgInfo += $"【{item}】格式错误";
                        continue;
                    }

                    // Everything after the first character is the row number, so D12 gives 12.
                    lineValue = int.Parse(item.Substring(1));

                    // Out-of-range rows are recorded and skipped so that every problem in the
                    // formula is reported together.
                    if (dataDynamic.startIndex > lineValue || lineValue > dataDynamic.endIndex)
                    {
                        smgInfo += $"【{item}】行号超范围";
                        continue;
                    }

                    // Each referenced row is bound once, even when the formula uses it several
                    // times.
                    if (!rows.Contains(lineValue))
                    {
                        rows.Add(lineValue);
                    }
                }

                // Any recorded error aborts the whole report. GetList turns this message, with the
                // line, item, column and formula, into its error result.
                if (!smgInfo.IsNullOrEmpty())
                {
                    //如果错误，返回错误信息，并提示该行信息
                    throw new Exception(string.Format("行号 {0}, 项目【{1}】，列【{2}】\r\n 公式：{3}\r\n 错误信息：{4}"
                       , parRow.LineNumber1, dataDynamic.itemName, dataDynamic.columnName, sbText, smgInfo));
                }

                // The Flee expression library compiles the text. Each referenced row becomes a
                // variable named prefix plus row number, such as D3.
                var context = new Flee.PublicTypes.ExpressionContext();
                decimal totalValue = 0;

                foreach (var row in rows)
                {
                    if (columnType == ReportColumnType.BeginTotal1)
                    {
                        // The value comes from the same column of the earlier row, already
                        // computed because rows run in line order.
                        totalValue = result[row - 1].BeginTotal1;
                    }
                    else if (columnType == ReportColumnType.EndTotal1)
                    {
                        totalValue = result[row - 1].EndTotal1;
                    }
                    else if (columnType == ReportColumnType.BeginTotal2)
                    {
                        totalValue = result[row - 1].BeginTotal2;
                    }
                    else if (columnType == ReportColumnType.EndTotal2)
                    {
                        totalValue = result[row - 1].EndTotal2;
                    }

                    context.Variables.Add($"{dataDynamic.prefix}{row}", totalValue);
                }

                // Example: with D3 = 100 and D5 = 40, the text D3-D5 evaluates to 60.
                totalValue = context.CompileGeneric<decimal>(sbText).Evaluate();

                return totalValue;
            }

            // Any other formula type yields 0.
            return 0;
        }

        /// <summary>
        /// True only for the two check-dimension rules listed in checkValue.
        /// </summary>
        private Boolean IsCheckValue(AtypeFormula atypeRow)
        {
            return checkValue.Contains(atypeRow.ValueRule);
        }

        /// <summary>
        /// 余额方向处理
        /// </summary>
        /// <param name="atypeRow"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private decimal DirectionTotalProcessing(AtypeFormula atypeRow, decimal value)
        {
            // The Value rule keeps the signed net balance as it is.
            if (atypeRow.ValueRule == ReportValueSource.Value)
            {
                return value;
            }

            // Direction true nets Loan minus Borrow, so a non-negative value lies on that side.
            // DebitForward takes only a negative value, as a positive amount, and every other rule
            // takes only the non-negative value. Example: -50 gives 50 under DebitForward and 0
            // otherwise.
            if (atypeRow.Direction)
            {
                if (value >= 0)
                {
                    return atypeRow.ValueRule == ReportValueSource.DebitForward ? 0 : value;
                }
                else
                {
                    return atypeRow.ValueRule == ReportValueSource.DebitForward ? -value : 0;
                }
            }
            else
            {
                // Direction false nets Borrow minus Loan, so DebitForward takes a non-negative
                // value as it is, and every other rule takes a negative value flipped to positive.
                // Example: 300 gives 300 under DebitForward and 0 otherwise.
                if (value >= 0)
                {
                    return atypeRow.ValueRule == ReportValueSource.DebitForward ? value : 0;
                }
                else
                {
                    return atypeRow.ValueRule == ReportValueSource.DebitForward ? 0 : -value;
                }
            }
        }

        #endregion

    }
}
