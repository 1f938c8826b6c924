/*
 * Builds the cash flow statement rows for one account set, identified by par.Sid. GetList runs
 * four steps in a fixed order: date handling, loading the accounts that formulas reference,
 * loading the formula parts into a lookup keyed by "Mid_ColumnType", and then computing three
 * amount cells for each report row in LineNumber order. Each cell is computed in one of three
 * ways, picked by the row's formula type: summing cash flow project totals, summing account
 * balances or debit/credit totals from vouchers, or evaluating a row-reference expression over
 * rows already computed. The steps pass data only through instance fields such as par, queryDate,
 * dicAllAtype, dicParentAtype, dicAllFormula and the amount dictionaries, so a later step depends
 * on the earlier ones having run, and concurrent calls on one instance would overwrite each other.
 * GetDetails reuses the date handling to list the vouchers behind one project-based formula cell.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Dynamic;
using System.Text.RegularExpressions;
using Flee.PublicTypes;
using SqlSugar;
using Tallenex.Model.Asset;
using Ac.IBusiness.Report.CashFlow;
using Ac.Model.CashFlow;
using Ac.Model.CashFlow.Report;
using Ac.Model.CashFlow.Report.FlowMeterAuxiliary;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.QueryParams.CashFlow;
using Ac.Model.Report.FormulaReport;
using Ac.Model.Asset;

#endregion

namespace Tallenex.Business.TypeS.Report.CashFlow
{
    /// <summary>
    /// 现金流量表业务逻辑
    /// </summary>
    public partial class FlowMeterQueryService:IFlowMeterQueryService
    {
        #region 全局参数声明

        /// <summary>
        /// 查询内部参数
        /// </summary>
        FormulaReportQueryParams par;

        /// <summary>
        /// 当前会计期间
        /// </summary>
        Models.Ac_Bas_Period_Db currentPeriod;

        /// <summary>
        /// 是否添加现金流量项目初始数
        /// </summary>
        bool isAddIniCashFlowData;

        /// <summary>
        /// 是否添加科目初始数, 条件, 公式中计算规则含初始数
        /// </summary>
        bool isAddIniFinanceData;

        /// <summary>
        /// 返还结果
        /// </summary>
        List<FlowMeterListDto> result;

        /// <summary>
        /// 查询日期
        /// </summary>
        FlowMeterQueryDateDto queryDate = new FlowMeterQueryDateDto();

        /// <summary>
        /// 科目信息
        /// </summary>
        Dictionary<int, AccountInfo> dicAllAtype;

        /// <summary>
        /// 科目信息，包括父科目信息
        /// </summary>
        Dictionary<int, AccountInfo> dicParentAtype;

        /// <summary>
        /// 所有末级科目id，拼接后的字符串
        /// </summary>
        string allAtypeId;

        /// <summary>
        /// 现金流量项目
        /// </summary>
        List<Ac_Report_Flow_Distribution_Index_Db> listIndex;

        /// <summary>
        /// 公式信息
        /// key：公式部件mid|列类型columnType
        /// value：公式部件所对应的公式
        /// </summary>
        ILookup<string, FlowMetereFormula> dicAllFormula;

        /// <summary>
        /// 科目初始数
        /// </summary>
        List<IniData> dataIniList = new List<IniData>();

        /// <summary>
        /// 项目初始数
        /// </summary>
        Dictionary<long, decimal> dicCashFlowIni = new Dictionary<long, decimal>();

        /// <summary>
        /// 上期项目金额
        /// </summary>
        Dictionary<long, decimal> dicCashFlowLast = new Dictionary<long, decimal>();

        /// <summary>
        /// 本期现金流量项目数
        /// </summary>
        Dictionary<long, decimal> dicCashFlowCurrent = new Dictionary<long, decimal>();

        /// <summary>
        /// 本年现金流量项目数
        /// </summary>
        Dictionary<long, decimal> dicCashFlowYear = new Dictionary<long, decimal>();

        #endregion

        #region 现金流量表明细查询

        /// <summary>
        /// Returns the computed report rows, or a failed result carrying the exception message; the
        /// steps must run in this order because each one reads fields that the earlier ones fill.
        /// </summary>
        public ObjResult<List<FlowMeterListDto>> GetList(FormulaReportQueryParams par)
        {
            try
            {
                // Stored in a field because every later step reads Sid, IncludeUnbookkeptVouchers
                // and QueryType from it rather than taking a parameter.
                this.par = par;
                //1. 查询日期处理
                QueryDateProcessing();
                //2. 科目处理
                AccountProcessing();
                //3. 公式信息处理
                FormulaProcessing();
                //4. 报表结果集处理
                ReportDataProcessing();
            }
            catch (Exception ex)
            {
                ex.Error();
                // Any failure in any step ends up here, including the collected formula errors
                // thrown by FormulaCalculationCells, so the caller sees that message instead of a
                // partial list.
                return new ObjResult<List<FlowMeterListDto>>(ex.Message);
            }
            return new ObjResult<List<FlowMeterListDto>>(result);
        }

        /// <summary>
        /// 科目处理
        /// </summary>
        void AccountProcessing()
        {
            //1.获取到所有公式的科目信息
            var dataList = DbManger.Ado.SqlQuery<AccountInfo>(" /*所有公式科目信息*/\r\n                    SELECT a.Id,a.Direction, a.TypeId,a.SonNum INTO #tempAid FROM Ac_Bas_Account a JOIN (\r\n\t                    SELECT DISTINCT Aid FROM dbo.Ac_Report_Flow_Distribution_Formula WHERE Sid = @parSid AND Aid > 0\r\n                    ) b  ON a.Id = b.Aid \r\n                    SELECT * FROM (\r\n\t                    /*公式父节点的所有子节点*/\r\n\t                    SELECT c.Id,c.TypeId,c.Direction,0 AS SonNum \r\n\t                    FROM dbo.Ac_Bas_Account c JOIN #tempAid d \r\n\t                    ON c.Sid = @parSid AND c.TypeId LIKE d.TypeId+'%' AND c.SonNum = 0 AND d.SonNum > 0\r\n\t                    UNION \r\n\t                    /*子节点去重*/\r\n\t                    SELECT Id ,TypeId,Direction,SonNum\tFROM #tempAid\r\n                    ) t ORDER BY t.TypeId\r\n                    DROP TABLE #tempAid ", new { parSid = par.Sid });
            // Only leaf accounts (SonNum 0) are joined, and this list limits the opening-balance
            // query in QueryFinanceInitData.
            allAtypeId = string.Join(",", dataList.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());
            // A leaf that is referenced directly and also lies under a referenced parent comes
            // back from both halves of the UNION with identical columns, so UNION collapses it
            // into one row and the Id keys stay unique here.
            dicAllAtype = dataList.MappingList<AccountInfo>().ToDictionary(p => p.Id, p => p);
            //2.找到父节点信息所对应的子节点信息
            dicParentAtype = new Dictionary<int, AccountInfo>();
            // Each referenced parent gets the ids of its leaf descendants, so later queries can
            // expand a parent into an IN list of those leaves.
            foreach (var item in dataList.Where(p => p.SonNum > 0))
            {
                // Descent is decided by TypeId prefix, the same rule as the SQL LIKE; for example,
                // a parent with TypeId 1002 collects leaves 100201 and 100202 but not 100301.
                item.ChildNodeIds = dataList.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(item.TypeId)).Select(p => p.Id).ToArray();
                dicParentAtype.Add(item.Id, item);
            }
        }

        /// <summary>
        /// 公式信息处理
        /// </summary>
        void FormulaProcessing()
        {
            // Loads the report rows and every formula part for the set, adds the account direction
            // and parent flag to account parts, groups the parts by "Mid_(int)ColumnType", and
            // sets isAddIniFinanceData when any account part uses a rule other than 期初余额, 科目累计借方
            // or 科目累计贷方.
            listIndex = DbManger.GetList<Ac_Report_Flow_Distribution_Index_Db>(p => p.Sid == par.Sid);
            //获取所有公示
            var listFormula = DbManger.Queryable<Ac_Report_Flow_Distribution_Formula_Db>().Where(p => p.Sid == par.Sid)
                            .Select(p => new
                            FlowMetereFormula
                            {
                                Mid = p.Mid,
                                ColumnType = p.ColumnType,
                                Operator = p.Operator,
                                ProjectId = p.ProjectId,
                                Aid = p.Aid,
                                ValueRule = p.ValueRule,
                            }).ToList();
            // Every Aid > 0 part for this Sid was loaded by AccountProcessing, so that step has to
            // run first; an Aid that has no row in Ac_Bas_Account would throw KeyNotFoundException
            // at this indexer.
            foreach (var item in listFormula.Where(p => p.Aid > 0))
            {
                item.Direction = dicAllAtype[item.Aid].Direction;
                // IsParent later decides whether opening balances are matched against the parent's
                // leaf ids or against the account id itself.
                item.IsParent = dicAllAtype[item.Aid].SonNum > 0;
            }
            //以mid|列类型作为key
            dicAllFormula = listFormula.ToLookup(p => String.Format("{0}_{1}", p.Mid, (int)p.ColumnType));
            //根据是否拼接科目计算规则
            isAddIniFinanceData = listFormula.Any(p => p.Aid > 0 && !new int[] { (int)DistributionFormulaType.期初余额, (int)DistributionFormulaType.科目累计借方, (int)DistributionFormulaType.科目累计贷方 }.Contains((int)p.ValueRule));
        }

        /// <summary>
        /// 科目初始数处理
        /// </summary>
        void QueryFinanceInitData()
        {
            // When no account part needs opening figures, dataIniList keeps its empty initial list
            // and adds nothing.
            if (!this.isAddIniFinanceData)
            {
                return;
            }
            // Opening totals are summed per leaf account, and only for the leaves collected by
            // AccountProcessing.
            this.dataIniList = DbManger.Ado.SqlQuery<IniData>($" SELECT Aid,SUM(IniTotal)IniTotal FROM dbo.Ac_Bas_Finance_Init  WHERE Sid = {par.Sid} AND Aid IN ({allAtypeId})  GROUP BY Aid  ");
            // The account direction is copied in so FormulaCalculationAtype can flip the sign of
            // opening amounts whose direction differs from the formula account's direction.
            this.dataIniList.ForEach(x => x.Direction = dicAllAtype[x.Aid].Direction);
        }

        /// <summary>
        /// 现金流量项目初始数查询
        /// </summary>
        void QueryCashFlowInitData()
        {
            // When the flag is false, dicCashFlowIni stays empty and the year column adds no
            // opening project amounts.
            if (!this.isAddIniCashFlowData)
            {
                return;
            }
            // Maps each cash flow project Id to its AccumulateTotal; a repeated Id would make
            // ToDictionary throw.
            this.dicCashFlowIni = DbManger.Queryable<Ac_Report_Cash_Project_Index_Db>().Where(p => p.Sid == par.Sid).Select(p => new Ac_Report_Cash_Project_Index_Db { Id = p.Id, AccumulateTotal = p.AccumulateTotal }).ToList().ToDictionary(p => p.Id, p => p.AccumulateTotal)
                ;
        }

        /// <summary>
        /// 查询现金流量数据
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        Dictionary<long, decimal> QueryCashFlowData(DateTime startDate, DateTime endDate)
        {
            // DateTime.MinValue marks a range that is absent, such as no previous period, so the
            // empty map makes every project lookup give zero.
            if (startDate == DateTime.MinValue)
            {
                return new Dictionary<long, decimal>();
            }
            // Red vouchers (RedState 0 only) are left out; BillState is limited to 3, or to 0 and
            // 3 when unbookkept vouchers are included, and BETWEEN includes both end dates.
            var sql = string.Format(@"SELECT A.ProjectId,SUM(A.Total)Total FROM Ac_Bill_Voucher_Distribution A JOIN Ac_Bill_Voucher_Index B ON A.VoucherId = B.Id
                    WHERE B.Sid = @parSid AND B.BillDate BETWEEN @StartDate AND @EndDate AND B.RedState = 0 AND B.BillState {0}
                    GROUP BY A.ProjectId", par.IncludeUnbookkeptVouchers ? "IN (0,3) " : "= 3 ");
            // Produces one total per ProjectId, reusing the distribution entity as the result
            // shape.
            return DbManger.Ado.SqlQuery<Ac_Bill_Voucher_Distribution_Db>(sql, new { parSid = par.Sid, StartDate = startDate.Format("yyyy-MM-dd"), EndDate = endDate.Format("yyyy-MM-dd") }).ToDictionary(p => p.ProjectId, p => p.Total);
        }

        /// <summary>
        /// 查询凭证数据
        /// </summary>
        List<VoucherData> QueryVoucherData(FlowMetereFormula row, DistributionFormulaColumnType columnType)
        {
            // The rule's integer value picks the date filter in bands: 1–3 take everything up to
            // an end date, 4–6 take a date range, and 7–9 take everything before a start date.
            var ruleType = (int)row.ValueRule;
            // A part with no account or no rule gives no rows, so it adds zero to the cell.
            if (row.Aid <= 0 || ruleType <= 0)
            {
                return new List<VoucherData>();
            }
            // Uses the same voucher state and red-voucher filter as QueryCashFlowData, so account
            // and project figures cover the same vouchers.
            var filter = string.Format("  a.Sid = {0} AND {1} AND a.RedState = 0 ", par.Sid, par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ");
            // Rules 1–3: 上期金额 cuts off at the previous period's end, while both 本期金额 and 本年金额 cut
            // off at the current end.
            if (ruleType <= 3)
            {
                // With no previous period, the 上期金额 column gets no rows instead of a cut-off at
                // DateTime.MinValue.
                if (columnType == DistributionFormulaColumnType.上期金额 && queryDate.LastEnd == DateTime.MinValue)
                {
                    return new List<VoucherData>();
                }
                filter += string.Format(" AND a.BillDate <='{0}'", columnType == DistributionFormulaColumnType.上期金额 ? queryDate.LastEnd.Format("yyyy-MM-dd") : queryDate.CurrentEnd.Format("yyyy-MM-dd"));
            }
            else if (ruleType <= 6)
            {
                // Rules 4–6: for example, rule 5 in the 本年金额 column covers YearStart through
                // CurrentEnd, and the current column covers CurrentStart through CurrentEnd.
                if (columnType == DistributionFormulaColumnType.本期金额)
                {
                    filter += string.Format(" AND a.BillDate BETWEEN '{0}' AND '{1}'", queryDate.CurrentStart.Format("yyyy-MM-dd"), queryDate.CurrentEnd.Format("yyyy-MM-dd"));
                }
                else if (columnType == DistributionFormulaColumnType.上期金额)
                {
                    if (queryDate.LastStart == DateTime.MinValue)
                    {
                        return new List<VoucherData>();
                    }
                    filter += string.Format(" AND a.BillDate BETWEEN '{0}' AND '{1}'", queryDate.LastStart.Format("yyyy-MM-dd"), queryDate.LastEnd.Format("yyyy-MM-dd"));
                }
                else if (columnType == DistributionFormulaColumnType.本年金额)
                {
                    filter += string.Format(" AND a.BillDate BETWEEN '{0}' AND '{1}'", queryDate.YearStart.Format("yyyy-MM-dd"), queryDate.CurrentEnd.Format("yyyy-MM-dd"));
                }
            }
            else if (ruleType <= 9)
            {
                // Rules 7–9 count only vouchers dated strictly before the column's start date;
                // rules above 9 add no date condition.
                if (columnType == DistributionFormulaColumnType.本期金额)
                {
                    filter += string.Format(" AND a.BillDate <'{0}'", queryDate.CurrentStart.Format("yyyy-MM-dd"));
                }
                else if (columnType == DistributionFormulaColumnType.上期金额)
                {
                    if (queryDate.LastStart == DateTime.MinValue)
                    {
                        return new List<VoucherData>();
                    }
                    filter += string.Format(" AND a.BillDate <'{0}'", queryDate.LastStart.Format("yyyy-MM-dd"));
                }
                else if (columnType == DistributionFormulaColumnType.本年金额)
                {
                    filter += string.Format(" AND a.BillDate <'{0}'", queryDate.YearStart.Format("yyyy-MM-dd"));

                }
            }
            //配置科目含子科目
            if (dicParentAtype.ContainsKey(row.Aid))
            {
                // A parent account is expanded into the leaf ids collected in AccountProcessing,
                // because vouchers are summed per leaf Aid.
                filter += string.Format(" AND b.Aid IN ({0})", string.Join(",", dicParentAtype[row.Aid].ChildNodeIds));
            }
            else
            {
                filter += string.Format(" AND b.Aid = {0}", row.Aid);
            }
            // Returns one debit and credit sum per account; with a parent, there is one row for
            // each leaf that has vouchers.
            var dataVoucher = DbManger.Ado.SqlQuery<VoucherData>(string.Format(@"
                    SELECT b.Aid,SUM(BorrowTotal)BorrowTotal, SUM(LoanTotal)LoanTotal  FROM 
                    dbo.Ac_Bill_Voucher_Index a 
                    JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                    WHERE {0} 
                    GROUP BY b.Aid ", filter));
            // Each row's direction comes from dicAllAtype, which covers both the referenced
            // accounts and their leaves.
            dataVoucher.ForEach(x => x.Direction = dicAllAtype[x.Aid].Direction);
            return dataVoucher;
        }

        /// <summary>
        /// 报表数据处理
        /// </summary>
        void ReportDataProcessing()
        {
            //1.科目初始数查询
            QueryFinanceInitData();
            //2.现金流量项目初始数查询
            QueryCashFlowInitData();
            //3.现金流量项目数查询
            dicCashFlowCurrent = QueryCashFlowData(queryDate.CurrentStart, queryDate.CurrentEnd);
            // The previous and year ranges reuse the same query; a missing previous start gives an
            // empty map.
            dicCashFlowLast = QueryCashFlowData(queryDate.LastStart, queryDate.LastEnd);
            dicCashFlowYear = QueryCashFlowData(queryDate.YearStart, queryDate.CurrentEnd);
            //4.处理输出结果集
            result = new List<FlowMeterListDto>();
            // Rows are built in LineNumber order so that row-reference formulas, which may only
            // refer to earlier lines, find those rows already in result.
            foreach (var parRow in listIndex.OrderBy(p => p.LineNumber))
            {
                // Sid and FYear come from currentPeriod and FMonth from queryDate, so the date
                // step must have set both before this point.
                var row = new FlowMeterListDto
                {
                    Id = parRow.Id,
                    Sid = currentPeriod.Sid,
                    FYear = currentPeriod.FYear,
                    FMonth = queryDate.FMonth,
                    QueryType = par.QueryType,
                    ItemName = parRow.ItemName,
                    LineNumber = parRow.LineNumber,
                    CurrentPeriodTotalColumnType = parRow.CurrentPeriodTotal,
                    LastPeriodTotalColumnType = parRow.LastPeriodTotal,
                    CurrentYearTotalColumnType = parRow.CurrentYearTotal
                };
                // Each column has its own formula type, so the three cells of one row may be
                // computed in different ways.
                row.CurrentPeriodTotal = GetCellValue(parRow, DistributionFormulaColumnType.本期金额, parRow.CurrentPeriodTotal);
                row.LastPeriodTotal = GetCellValue(parRow, DistributionFormulaColumnType.上期金额, parRow.LastPeriodTotal);
                row.CurrentYearTotal = GetCellValue(parRow, DistributionFormulaColumnType.本年金额, parRow.CurrentYearTotal);
                // The row is added before the next one is computed, which keeps it visible to
                // later 表格计算 references.
                result.Add(row);
            }
        }

        /// <summary>
        /// 公式计算
        /// </summary>
        decimal GetCellValue(Ac_Report_Flow_Distribution_Index_Db parRow, DistributionFormulaColumnType columnType, ReportFormulaType formulaType)
        {
            // 无计算 gives zero, as does any formula type that none of the branches names.
            if (formulaType == ReportFormulaType.无计算)
            {
                return 0M;
            }
            //其他 计算
            else if (formulaType == ReportFormulaType.其他计算)
            {
                // 其他计算 sums cash flow project amounts from the formula parts.
                return FormulaCalculationProject(parRow, columnType);
            }
            //表格 计算
            else if (formulaType == ReportFormulaType.表格计算)
            {
                // 表格计算 evaluates an expression over earlier rows in the same column.
                return FormulaCalculationCells(parRow, columnType);
            }
            //科目 计算
            else if (formulaType == ReportFormulaType.科目计算)
            {
                // 科目计算 sums account balances or debit/credit totals taken from vouchers.
                return FormulaCalculationAtype(parRow, columnType);
            }
            return 0M;
        }

        /// <summary>
        /// 项目公式计算
        /// </summary>
        private decimal FormulaCalculationProject(Ac_Report_Flow_Distribution_Index_Db parRow, DistributionFormulaColumnType columnType)
        {
            // Formula parts are keyed by the row Id (their Mid) and the column's enum value; for
            // example, row Id 12 and a column value of 1 give "12_1".
            var key = string.Format("{0}_{1}", parRow.Id, (int)columnType);
            // A column with no configured parts is zero.
            if (!dicAllFormula.Contains(key))
            {
                return 0M;
            }
            // Each column reads the project totals for its own date range; any other column value
            // gives zero.
            switch (columnType)
            {
                case DistributionFormulaColumnType.本期金额:
                    return this.FormulaCalculationProject(key, columnType, dicCashFlowCurrent);
                case DistributionFormulaColumnType.上期金额:
                    return this.FormulaCalculationProject(key, columnType, dicCashFlowLast);
                case DistributionFormulaColumnType.本年金额:
                    return this.FormulaCalculationProject(key, columnType, dicCashFlowYear);
            }
            return 0M;
        }

        /// <summary>
        /// 项目公式计算
        /// </summary>
        decimal FormulaCalculationProject(string key, DistributionFormulaColumnType columnType, Dictionary<long, decimal> dicCashFlow)
        {
            // Adds or subtracts each part's project total; for example, +P1 with 100 and −P2 with
            // 30 give 70.
            var retTotal = 0M;
            var tempTotal = 0M;
            //计算
            foreach (var item in this.dicAllFormula[key])
            {
                // A project with no vouchers in the range counts as zero.
                tempTotal = dicCashFlow.ContainsKey(item.ProjectId) ? dicCashFlow[item.ProjectId] : decimal.Zero;
                retTotal += (item.Operator == ReportOperator.加法 ? tempTotal : -tempTotal);
                //若本年金额，则计算初始数
                if (columnType == DistributionFormulaColumnType.本年金额 && isAddIniCashFlowData)
                {
                    // For the year column, the project's opening accumulated amount is added or
                    // subtracted with the part's operator when opening cash flow figures are enabled.
                    tempTotal = dicCashFlowIni.ContainsKey(item.ProjectId) ? dicCashFlowIni[item.ProjectId] : decimal.Zero;
                    // The year column also applies the project's opening accumulated amount, with
                    // the same operator as the part.
                    retTotal += (item.Operator == ReportOperator.加法 ? tempTotal : -tempTotal);
                }
            }
            // An empty group would return zero, but the caller only gets here after confirming
            // that the key exists.
            return retTotal;
        }

        /// <summary>
        /// 表格公式计算
        /// </summary>
        private decimal FormulaCalculationCells(Ac_Report_Flow_Distribution_Index_Db parRow, DistributionFormulaColumnType columnType)
        {
            // Holds the column-specific prefix, formula text and display name so that parsing and
            // error messages can share one path.
            dynamic exp = new ExpandoObject();
            //本期行号项目金额公式替换
            if (columnType == DistributionFormulaColumnType.本期金额)
            {
                // References to the 本期金额 column are written as C followed by a line number, for
                // example C3.
                exp.prefix = "C";
                exp.formulaText = parRow.CurrentPeriodFormula;
                exp.columnName = "本期金额";
            }
            //上期行号项目金额公式替换
            else if (columnType == DistributionFormulaColumnType.上期金额)
            {
                // References to the 上期金额 column use the D prefix.
                exp.prefix = "D";
                exp.formulaText = parRow.LastPeriodFormula;
                exp.columnName = "上期金额";
            }
            //本年行号项目金额公式替换
            else if (columnType == DistributionFormulaColumnType.本年金额)
            {
                // References to the 本年金额 column use the E prefix.
                exp.prefix = "E";
                exp.formulaText = parRow.CurrentYearFormula;
                exp.columnName = "本年金额";
            }
            exp.itemName = parRow.ItemName;
            exp.startIndex = 1;
            exp.endIndex = parRow.LineNumber - 1;
            // Spaces are removed, so "C1 + C3" becomes "C1+C3" before it is split and compiled.
            string formulaText = (exp.formulaText as string).Replace(" ","");
            exp.itemName = exp.itemName.Trim();
            //解析公式正确性
            var formulaErr = string.Empty;
            // Case-insensitive and unanchored: a term passes if the prefix letter followed by a
            // digit appears anywhere in it.
            var reg = new Regex("[" + exp.prefix + @"]\d", RegexOptions.IgnoreCase);
            var validationData = new List<int>();
            var lineNumber = 0;
            // Only + and − separate terms; "C1+C3-C2" gives C1, C3 and C2, while a leading "-C1"
            // gives an empty first term, which is reported as a format error.
            foreach (var item in formulaText.Split(new[] { "+", "-" }, StringSplitOptions.None))
            {
                if (!reg.IsMatch(item))
                {
                    formulaErr += string.Format("【{0}】格式错误", item);
                }
                else
                {
                    // The number after the first character is the referenced line number.
                    lineNumber = int.Parse(item.Substring(1));
                    if (exp.startIndex > lineNumber || lineNumber > exp.endIndex)
                    {
                        formulaErr += string.Format("【{0}】行号超范围", item);
                    }
                    else
                    {
                        // Each line is bound only once, even if the formula names it several
                        // times.
                        if (!validationData.Contains(lineNumber))
                        {
                            validationData.Add(lineNumber);
                        }
                    }
                }
            }
            // All term errors are collected first and thrown together with the row's line number,
            // item and column name, so one message lists every fault.
            if (!formulaErr.IsNullOrEmpty())
            {
                string strErr = "行号 {0}, 项目【{1}】，列【{2}】\r\n 公式：{3}\r\n 错误信息：{4}";
                throw new Exception(string.Format(strErr, parRow.LineNumber, exp.itemName, exp.columnName, formulaText, formulaErr));
            }
            //现金流量项目公式替换
            ExpressionContext context = new ExpressionContext();
            decimal itemTotal = 0;
            // Binds each referenced line as a variable named prefix plus line; for example, "C3"
            // holds the CurrentPeriodTotal of the row whose LineNumber is 3, and a line number
            // with no row would make First throw.
            foreach (var lineNum in validationData)
            {
                if (columnType == DistributionFormulaColumnType.本期金额)
                {
                    // The referenced row is found by its LineNumber, not by its position in result.
                    itemTotal = result.First(p => p.LineNumber == lineNum).CurrentPeriodTotal;
                }
                if (columnType == DistributionFormulaColumnType.上期金额)
                {
                    itemTotal = result.First(p => p.LineNumber == lineNum).LastPeriodTotal;
                }
                else if (columnType == DistributionFormulaColumnType.本年金额)
                {
                    itemTotal = result.First(p => p.LineNumber == lineNum).CurrentYearTotal;
                }
                // The variable names match the terms in formulaText, so Flee can resolve them when
                // the expression is compiled.
                context.Variables.Add(string.Format("{0}{1}", exp.prefix, lineNum), itemTotal);
            }
            //返回计算后的值
            itemTotal = context.CompileGeneric<decimal>(formulaText).Evaluate();
            // Flee compiles the cleaned text as a decimal expression; for example, "C1+C3-C2" with
            // 100, 40 and 30 gives 110.
            return itemTotal;
        }

        /// <summary>
        /// 科目公式计算
        /// </summary>
        private decimal FormulaCalculationAtype(Ac_Report_Flow_Distribution_Index_Db parRow, DistributionFormulaColumnType columnType)
        {
            // Uses the same "Id_column" key as the project formulas.
            var key = string.Format("{0}_{1}", parRow.Id, (int)columnType);
            if (!dicAllFormula.Contains(key))
            {
                return 0M;
            }
            var retTotal = 0M;
            var tempTotal = 0M;
            var dataTotal = 0M;
            // Each part queries its own vouchers, and the part results are simply summed, with no
            // operator applied.
            foreach (var atypeRow in dicAllFormula[key])
            {
                // For balance rules, the amount is credit minus debit when Direction is true,
                // otherwise debit minus credit. Unless the rule is 期初余额 or no opening figures are
                // needed, opening amounts are added, negated when their direction differs. The
                // 本月贷方 and 本月借方 rules then keep only one side; for example, Direction false, debit
                // 500, credit 200 and opening 100 give 400, which the 贷方 rules keep and the 借方
                // rules reduce to 0. 科目累计贷方 and 科目累计借方 take only the credit or the debit sum.
                tempTotal = 0M;
                dataTotal = 0M;
                //a.查询业务数据
                var dataVoucher = QueryVoucherData(atypeRow, columnType);
                //计算：项目规则不为科目累计贷方，科目累计借方
                if (atypeRow.ValueRule != DistributionFormulaType.科目累计贷方 && atypeRow.ValueRule != DistributionFormulaType.科目累计借方)
                {
                    //科目余额
                    tempTotal = dataVoucher.Sum(p => { return atypeRow.Direction ? p.LoanTotal - p.BorrowTotal : p.BorrowTotal - p.LoanTotal; });
                    //若科目规则拼接初始数
                    if (atypeRow.ValueRule != DistributionFormulaType.期初余额 && this.isAddIniFinanceData)
                    {
                        //年初数
                        dataTotal = dataIniList.Where(atypeRow.IsParent ? (Func<IniData, bool>)(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)) : p => p.Aid == atypeRow.Aid).Sum(p => atypeRow.Direction == p.Direction ? p.IniTotal : -p.IniTotal);
                        //拼接初始数
                        tempTotal += dataTotal;
                        //科目规则为 本月贷方，本月贷方绝对值
                        if (atypeRow.ValueRule == DistributionFormulaType.本月贷方 || atypeRow.ValueRule == DistributionFormulaType.本月贷方绝对值)
                        {
                            //科目方向为借，余额>0输出余额，否则输出0；方向为贷，余额>0输出0，否则输出取反后的余额
                            tempTotal = !atypeRow.Direction ? (tempTotal > 0 ? tempTotal : 0M) : (tempTotal > 0 ? 0M : -tempTotal);
                        }
                        //科目规则为 本月借方，本月借方绝对值
                        else if (atypeRow.ValueRule == DistributionFormulaType.本月借方 || atypeRow.ValueRule == DistributionFormulaType.本月借方绝对值)
                        {
                            //科目方向为借，余额>0输出0，否则输出取反后的余额；方向为贷，余额<0输出0，否则输出余额
                            tempTotal = !atypeRow.Direction ? (tempTotal > 0 ? 0 : -tempTotal) : (tempTotal < 0 ? 0 : tempTotal);

                        }
                    }
                }
                //累计贷方
                else if (atypeRow.ValueRule == DistributionFormulaType.科目累计贷方)
                {
                    //累计贷方
                    tempTotal = dataVoucher.Sum(p => p.LoanTotal);
                }
                //累计借方
                else if (atypeRow.ValueRule == DistributionFormulaType.科目累计借方)
                {
                    //累计借方
                    tempTotal = dataVoucher.Sum(p => p.BorrowTotal);
                }
                //公式计算规则的计算
                retTotal += tempTotal;
            }
            // The sum of all parts for this row and column.
            return retTotal;
        }
        #endregion

        #region 现金流量表明细表-明细查询


        /// <summary>
        /// Lists the vouchers whose distribution lines carry a project used by the formula for row
        /// par.Id and the given column, with each voucher's summed amount.
        /// </summary>
        public ObjResult<List<FlowMeterDetailsListDto>> GetDetails(FlowMeterDetailsQueryParams par)
        {
            try
            {
                // The details parameter is stored in the shared par field so that date handling
                // can read it the same way GetList does.
                this.par = par;
                // 1.查询日期处理
                QueryDateProcessing();
                // 2.返回查询数据
                var sql = string.Format(@"SELECT T.Id AS VoucherId,T.BillDate,T.VoucherNo,T.Type,T1.Total FROM Ac_Bill_Voucher_Index T JOIN (
	                SELECT B.Id,SUM(A.Total)Total FROM Ac_Bill_Voucher_Distribution A 
	                JOIN Ac_Bill_Voucher_Index B ON A.VoucherId = B.Id
	                WHERE B.Sid = @Sid AND B.BillDate BETWEEN @StartDate AND @EndDate AND B.RedState = 0 AND B.BillState {0} AND A.ProjectId IN ( 
		                SELECT ProjectId FROM Ac_Report_Flow_Distribution_Formula WHERE Mid = @Id AND ColumnType = @ColumnType AND ProjectId > 0
	                )GROUP BY B.Id) T1 ON T.Id = T1.Id ", par.IncludeUnbookkeptVouchers ? "IN (0,3) " : "= 3 ");
                // Row id and column select the formula parts; only parts with ProjectId > 0
                // contribute projects to the filter.
                var paras = new List<SugarParameter> { new SugarParameter("@Sid", par.Sid), new SugarParameter("@Id", par.Id), new SugarParameter("@ColumnType", (int)par.ColumnType) };
                // The date range matches the one GetList uses for the same column, so the vouchers
                // listed are the ones behind that cell's project total.
                if (par.ColumnType == DistributionFormulaColumnType.本期金额)
                {
                    paras.Add(new SugarParameter("@StartDate", queryDate.CurrentStart.Format("yyyy-MM-dd")));
                    paras.Add(new SugarParameter("@EndDate", queryDate.CurrentEnd.Format("yyyy-MM-dd")));
                }
                else if (par.ColumnType == DistributionFormulaColumnType.上期金额)
                {
                    paras.Add(new SugarParameter("@StartDate", queryDate.LastStart.Format("yyyy-MM-dd")));
                    paras.Add(new SugarParameter("@EndDate", queryDate.LastEnd.Format("yyyy-MM-dd")));
                }
                else if (par.ColumnType == DistributionFormulaColumnType.本年金额)
                {
                    paras.Add(new SugarParameter("@StartDate", queryDate.YearStart.Format("yyyy-MM-dd")));
                    paras.Add(new SugarParameter("@EndDate", queryDate.CurrentEnd.Format("yyyy-MM-dd")));
                }
                // Returns one row per voucher, joined back to the voucher index for its date,
                // number and type.
                return new ObjResult<List<FlowMeterDetailsListDto>>(DbManger.Ado.SqlQuery<FlowMeterDetailsListDto>(sql, paras));
            }
            catch (Exception ex)
            {
                ex.Error();
                // As in GetList, failures come back as a result that carries the exception
                // message.
                return new ObjResult<List<FlowMeterDetailsListDto>>(ex.Message);
            }
        }
        #endregion
    }
}
