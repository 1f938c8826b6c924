/*
 * Builds a profit statement: for each template row of the company given by par.Sid it computes a
 * current-period amount and a current-year amount. GetList checks that accounts are opened, that
 * the period and template exist, and sets shared fields such as the period, the year's first date
 * and the month or quarter number. It then calls GetAccountInfo, GetAtypeFormulaInfo and
 * ReportDataProcessing in that order, because each one reads fields the one before it fills.
 * Account-formula cells total voucher amounts, plus initial balances in the starting year, for an
 * account or its leaf children. Expression cells do arithmetic over rows that are already in
 * result, and any exception becomes a result built from its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Business.Core;
using Ac.IBusiness.Report.Ledger;
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using Models;

using System.Text.RegularExpressions;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// Every field holds per-query state that GetList overwrites, so an instance keeps the data of
    /// its last call and the private helpers depend on GetList having set them first.
    /// </summary>
    public class ProfitStatementQueryService : IProfitStatementQueryService
    {
        bool isOpen;
        FormulaReportQueryParams par;
        /// <summary>
        /// True when the queried year is later than the year the books started in; only when it is
        /// false are initial balances loaded and added to the year column.
        /// </summary>
        bool isSameYearQuery;
        /// <summary>
        /// Begin date of month 1 in the queried year, used as the start of the year-to-date voucher
        /// range.
        /// </summary>
        DateTime FirstDate;
        /// <summary>
        /// Quarter number when QueryType is 1, otherwise the month; for example month 8 gives
        /// (8-1)/3+1 = 3.
        /// </summary>
        byte fMonth { get; set; }
        long templateId;

        Ac_Bas_Period_Db currentPeriod;
        List<Model.Report.Template.Ac_Report_Profit_Statement_Index_Db> indexBalanceModel;
        /// <summary>
        /// Formula lines grouped by row id joined to the column type name, so one cell can have
        /// several lines.
        /// </summary>
        ILookup<string, Model.Report.FormulaReport.AtypeFormula> dicAllFormula;
        Dictionary<int, Model.Report.FormulaReport.AccountInfo> dicAllAtype;
        /// <summary>
        /// Accounts that have children, each carrying the ids of its leaf descendants in
        /// ChildNodeIds.
        /// </summary>
        Dictionary<int, Model.Report.FormulaReport.AccountInfo> dicParentAtype;
        /// <summary>
        /// Comma-separated ids of leaf accounts only, placed into the SQL IN lists; parent amounts
        /// are always rebuilt from these leaves.
        /// </summary>
        string allAtypeId;
        List<Model.Report.FormulaReport.IniData> dataIniList;
        List<Model.Report.FormulaReport.VoucherData> dataCurrentPeriodList;
        List<Model.Report.FormulaReport.VoucherData> dataCurrentYearList;
        List<Model.Report.ReportProfitStatementDto> result;
        /// <summary>
        /// Turns one account's voucher totals into the signed amount a formula line asks for.
        /// </summary>
        Func<Model.Report.FormulaReport.VoucherData, Model.Report.FormulaReport.AtypeFormula, decimal> calculation;

        public ObjResult<List<Model.Report.ReportProfitStatementDto>> GetList(FormulaReportQueryParams par)
        {
            try
            {
                this.par = par;
                isOpen = Core.Bill.PeriodService.IsAccountOpening(par.Sid);
                if (!isOpen)
                {
                    return new ObjResult<List<Model.Report.ReportProfitStatementDto>>("系统未开账!");
                }

                // The period is matched on its exact begin date, so DateStart must equal some
                // period's FbeginData.
                currentPeriod = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FbeginData == par.DateStart).First();
                if (currentPeriod == null)
                {
                    return new ObjResult<List<Model.Report.ReportProfitStatementDto>>("查询期间不存在!");
                }

                indexBalanceModel = DbManger.GetList<Model.Report.Template.Ac_Report_Profit_Statement_Index_Db>(p => p.Sid == par.Sid);
                if (indexBalanceModel.Count == 0)
                {
                    return new ObjResult<List<Model.Report.ReportProfitStatementDto>>("系统未设置该报表模板!");
                }

                Ac_Bas_Period_Dto startPeriodModel = Core.Bill.PeriodService.GetStartUsingPeroidInfo(par.Sid);
                // With no start period the year falls back to 0, so any real year counts as later
                // and initial balances are skipped.
                var YesrStart = startPeriodModel?.FYear ?? 0;

                isSameYearQuery = currentPeriod.FYear > YesrStart;
                FirstDate = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FYear == currentPeriod.FYear && p.FMonth == 1).Select(p => p.FbeginData).First();

                fMonth = par.QueryType == 1 ? (byte)((currentPeriod.FMonth - 1) / 3 + 1) : currentPeriod.FMonth;

                // With Both the net is taken by direction: BorrowTotal 100 and LoanTotal 30 give
                // -70 when Direction is true and 70 when false; BorrowOnly gives 100, any other
                // rule gives 30.
                calculation = (voucher, atypeRow) =>
                {
                    if (atypeRow.ValueRule == Model.Enum.Report.ReportValueSource.Both)
                    {
                        return atypeRow.Direction ? voucher.LoanTotal - voucher.BorrowTotal : voucher.BorrowTotal - voucher.LoanTotal;
                    }
                    else if (atypeRow.ValueRule == Model.Enum.Report.ReportValueSource.BorrowOnly)
                    {
                        return voucher.BorrowTotal;
                    }
                    return voucher.LoanTotal;
                };

                // Formula lines are loaded using the TemplateId of the first index row.
                templateId = indexBalanceModel.Select(p => p.TemplateId).First();

                GetAccountInfo();
                GetAtypeFormulaInfo();
                ReportDataProcessing();
            }
            catch (Exception ex)
            {
                return new ObjResult<List<Model.Report.ReportProfitStatementDto>>(ex.Message);
            }
            return new ObjResult<List<Model.Report.ReportProfitStatementDto>>(result);
        }

        /// <summary>
        /// 公式科目信息
        /// </summary>
        private void GetAccountInfo()
        {
            // The temp table holds the template's formula accounts; the outer query adds the leaf
            // descendants of the parent ones by TypeId prefix. A leaf formula account comes out
            // identical from both halves, so UNION keeps it only once.
            var sql = @" /*所有公式科目信息*/
                    SELECT a.Id,a.Direction, a.TypeId,a.SonNum INTO #tempAid FROM Ac_Bas_Account a JOIN (
	                    SELECT DISTINCT Aid FROM dbo.Ac_Report_Formula WHERE TemplateId = @parTemplateId
                    ) b  ON a.Id = b.Aid 

                    SELECT * FROM (
	                    /*公式父节点的所有子节点*/
	                    SELECT c.Id,c.TypeId,c.Direction,0 AS SonNum 
	                    FROM dbo.Ac_Bas_Account c JOIN #tempAid d 
	                    ON c.Sid = @parSid AND c.TypeId LIKE d.TypeId+'%' AND c.SonNum = 0 AND d.SonNum > 0
	                    UNION 
	                    /*子节点去重*/
	                    SELECT Id ,TypeId,Direction,SonNum	FROM #tempAid
                    ) t ORDER BY t.TypeId
                    DROP TABLE #tempAid ";
            var allAtypeList = DbManger.Ado.SqlQuery<Model.Report.FormulaReport.AccountInfo>(sql, new { parSid = par.Sid, parTemplateId = templateId });

            allAtypeId = String.Join(",", allAtypeList.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());

            // ToDictionary throws on a repeated Id, which the UNION de-duplication normally
            // prevents.
            dicAllAtype = allAtypeList.MappingList<Model.Report.FormulaReport.AccountInfo>().ToDictionary(p => p.Id, p => p);

            dicParentAtype = new Dictionary<int, Model.Report.FormulaReport.AccountInfo>();
            foreach (var item in allAtypeList.Where(p => p.SonNum > 0))
            {
                // Leaf children are found by TypeId prefix, the same rule as the SQL LIKE; for
                // example parent "5601" gets leaves "560101" and "560102".
                item.ChildNodeIds = allAtypeList.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(item.TypeId)).Select(p => p.Id).ToArray();
                dicParentAtype.Add(item.Id, item);
            }
        }

        /// <summary>
        /// 获取模板格式
        /// </summary>
        private void GetAtypeFormulaInfo()
        {
            var sql = @"SELECT  Mid, ColumnType, Operator, Aid, ValueRule FROM Ac_Report_Formula WHERE TemplateId = @parTemplateId";

            var atypeFormulaList = DbManger.Ado.SqlQuery<Model.Report.FormulaReport.AtypeFormula>(sql, new { parTemplateId = templateId });

            // Each line takes its account's direction and parent flag. An Aid missing from
            // dicAllAtype throws KeyNotFoundException, which GetList returns as an error message.
            atypeFormulaList.ForEach(x =>
            {
                x.Direction = dicAllAtype[x.Aid].Direction;
                x.IsParent = dicAllAtype[x.Aid].SonNum > 0;
            });

            // The key joins the row id and column name, for example "12CurrentPeriodTotal", which is
            // the key GetCellValue uses to read back each cell's formula lines.
            dicAllFormula = atypeFormulaList.ToLookup(p => p.Mid + p.ColumnType.ToString());
        }

        /// <summary>
        /// 期初余额数据
        /// </summary>
        /// <returns></returns>
        private List<Model.Report.FormulaReport.IniData> GetFinanceInitData()
        {
            // Initial balance amounts are summed per leaf account, and accounts whose sum is zero
            // are dropped, so a missing row later counts as 0.
            var sql = $@"SELECT * FROM (
	                SELECT Aid,SUM(PlTotal)PlTotal
	                FROM dbo.Ac_Bas_Finance_Init 
	                WHERE Sid = {par.Sid} AND Aid IN ({allAtypeId})
                    GROUP BY Aid
                    ) t WHERE t.PlTotal <> 0 ";

            var iniDataList = DbManger.Ado.SqlQuery<Model.Report.FormulaReport.IniData>(sql);

            iniDataList.ForEach(x =>
            {
                x.Direction = dicAllAtype[x.Aid].Direction;
            });

            return iniDataList;
        }

        /// <summary>
        /// 凭证数据
        /// </summary>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <returns></returns>
        private List<Model.Report.FormulaReport.VoucherData> GetVoucherData(DateTime startDate, DateTime endDate)
        {
            // IncludeUnbookkeptVouchers widens the accepted BillState values from 3 alone to 0 and
            // 3.
            var billStateCondation = par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ";

            // BETWEEN includes both end dates; vouchers with SourceType 2 or a nonzero RedState
            // are left out.
            var condation = $"  a.Sid = {par.Sid} AND a.SourceType !=2 AND a.BillDate BETWEEN '{startDate.Format("yyyy-MM-dd")}' AND  '{endDate.Format("yyyy-MM-dd")}' AND {billStateCondation} AND a.RedState = 0  AND b.Aid IN ({allAtypeId}) ";

            // Returns one row per leaf account that has matching voucher lines, with its summed
            // BorrowTotal and LoanTotal.
            var sql = $@"
                    SELECT b.Aid,SUM(BorrowTotal)BorrowTotal, SUM(LoanTotal)LoanTotal   FROM 
                    dbo.Ac_Bill_Voucher_Index a 
                    JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                    WHERE {condation} 
                    GROUP BY b.Aid ";

            var vouchers = DbManger.Ado.SqlQuery<Model.Report.FormulaReport.VoucherData>(sql);

            vouchers.ForEach(x =>
            {
                x.Direction = dicAllAtype[x.Aid].Direction;
            });

            return vouchers;
        }

        private void ReportDataProcessing()
        {
            // dataIniList is filled only here, and GetCellValue reads it only under the same
            // condition.
            if (!isSameYearQuery)
            {
                dataIniList = GetFinanceInitData();
            }
            dataCurrentPeriodList = GetVoucherData(par.DateStart, par.DateEnd);
            // The same query runs twice: once for the queried range and once from the first day of
            // the year to the same end date.
            dataCurrentYearList = GetVoucherData(FirstDate, par.DateEnd);

            result = new List<Model.Report.ReportProfitStatementDto>();
            // Rows must be built in LineNumber order, because expression cells read result[index -
            // 1]; this works only when LineNumber values run 1..n without gaps.
            foreach (var item in indexBalanceModel.OrderBy(p => p.LineNumber))
            {
                var dto = new Model.Report.ReportProfitStatementDto
                {
                    FYear = currentPeriod.FYear,
                    FMonth = fMonth,
                    QueryType = par.QueryType,
                    Sid = currentPeriod.Sid,

                    ItemName = item.ItemName,
                    LineNumber = item.LineNumber
                };
                // The template row's CurrentPeriodTotal and CurrentYearTotal fields hold each
                // cell's formula type, not an amount.
                dto.CurrentPeriodTotal = GetCellValue(item, Model.Enum.Report.ReportColumnType.CurrentPeriodTotal, item.CurrentPeriodTotal);
                dto.CurrentYearTotal = GetCellValue(item, Model.Enum.Report.ReportColumnType.CurrentYearTotal, item.CurrentYearTotal); ;
                result.Add(dto);
            }
        }

        /// <summary>
        /// 获取单个单元格的值
        /// </summary>
        /// <param name="parRow">报表行数据</param>
        /// <param name="columnType">期间类型</param>
        /// <param name="formulaType">公式类型</param>
        /// <returns></returns>
        private decimal GetCellValue(Model.Report.Template.Ac_Report_Profit_Statement_Index_Db parRow, Model.Enum.Report.ReportColumnType columnType, Model.Enum.Report.ReportFormulaType formulaType)
        {
            if (formulaType == Model.Enum.Report.ReportFormulaType.None)
            {
                return 0;
            }
            else if (formulaType == Model.Enum.Report.ReportFormulaType.Common)
            {
                decimal totalValue = 0, formulaValue = 0;
                // The lookup yields an empty sequence for a missing key, so a Common cell without
                // formula lines returns 0.
                foreach (var atypeRow in dicAllFormula[parRow.Id + columnType.ToString()])
                {
                    formulaValue = 0;
                    if (columnType == Model.Enum.Report.ReportColumnType.CurrentPeriodTotal)
                    {
                        if (atypeRow.IsParent)
                        {
                            // For a parent account, the amounts of all voucher rows whose Aid is
                            // one of its leaf children are added up.
                            formulaValue += dataCurrentPeriodList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => calculation(p, atypeRow));
                        }
                        else
                        {
                            // An account with no voucher row gets a new VoucherData, which is
                            // passed through calculation with its default totals.
                            formulaValue += calculation(dataCurrentPeriodList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? new Model.Report.FormulaReport.VoucherData(), atypeRow);
                        }
                        // Lines are added or subtracted by Operator; for example +A of 500 and -B
                        // of 200 give 300.
                        totalValue += atypeRow.Operator == Model.Enum.Report.ReportOperator.Addition ? formulaValue : -formulaValue;
                    }
                    else if (columnType == Model.Enum.Report.ReportColumnType.CurrentYearTotal)
                    {
                        // In the starting year, the account's initial balance is first adjusted by
                        // SyTotalProcessing, and the year-to-date voucher amount is then added to
                        // it.
                        if (!isSameYearQuery)
                        {
                            if (atypeRow.IsParent)
                            {
                                formulaValue += dataIniList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => p.PlTotal);
                            }
                            else
                            {
                                formulaValue += dataIniList.FirstOrDefault(p => p.Aid == atypeRow.Aid)?.PlTotal ?? 0;
                            }

                            formulaValue = SyTotalProcessing(atypeRow, formulaValue);
                        }

                        if (atypeRow.IsParent)
                        {
                            formulaValue += dataCurrentYearList.Where(p => dicParentAtype[atypeRow.Aid].ChildNodeIds.Contains(p.Aid)).Sum(p => calculation(p, atypeRow));
                        }
                        else
                        {
                            formulaValue += calculation(dataCurrentYearList.FirstOrDefault(p => p.Aid == atypeRow.Aid) ?? new Model.Report.FormulaReport.VoucherData(), atypeRow);
                        }
                        totalValue += atypeRow.Operator == Model.Enum.Report.ReportOperator.Addition ? formulaValue : -formulaValue;
                    }

                }
                return totalValue;
            }
            else if (formulaType == Model.Enum.Report.ReportFormulaType.Express)
            {
                // An expression cell is written in terms of earlier rows, such as C1+C3-C2 for the
                // period column or D-prefixed names for the year column.
                dynamic param = new System.Dynamic.ExpandoObject();

                if (columnType == Model.Enum.Report.ReportColumnType.CurrentPeriodTotal)
                {
                    param.prefix = "C";
                    param.formulaText = parRow.CurrentPeriodFormula;
                    param.columnName = "本期金额";
                }
                else if (columnType == Model.Enum.Report.ReportColumnType.CurrentYearTotal)
                {
                    param.prefix = "D";
                    param.formulaText = parRow.CurrentYearFormula;
                    param.columnName = "本年金额";
                }
                param.itemName = parRow.ItemName;
                param.startIndex = 1;
                // Only rows above the current one may be referenced, so valid indexes are 1 to
                // LineNumber - 1.
                param.endIndex = parRow.LineNumber - 1;

                string expresseion = ((string)param.formulaText).Replace(" ", string.Empty);
                param.itemName = param.itemName.Trim();
                string error = string.Empty;

                // The pattern is the column letter followed by a digit, ignoring case and without
                // anchors.
                Regex regReferenceRow = new Regex(string.Format(@"[{0}]\d", param.prefix), RegexOptions.IgnoreCase);
                int rowIndex = 0;

                List<int> rowIndexList = new List<int>();
                // The expression is split only on + and -, and each term is checked; for example
                // C1+C3-C2 gives C1, C3 and C2, and the digits after the first character become
                // the row index.
                foreach (var match in expresseion.Split(new string[] { "+", "-" }, StringSplitOptions.None))
                {
                    if (!regReferenceRow.IsMatch(match))
                    {
                        error += "【" + match + "】格式错误";
                        continue;
                    }

                    rowIndex = int.Parse(match.Substring(1));
                    if (!(rowIndex >= param.startIndex && rowIndex <= param.endIndex))
                    {
                        error += "【" + match + "】行号超范围";
                        continue;
                    }

                    // A row that is referenced more than once is added as a variable only once.
                    if (!rowIndexList.Contains(rowIndex))
                    {
                        rowIndexList.Add(rowIndex);
                    }
                }

                // All format and range errors are collected first and then raised as one
                // exception, which GetList turns into an error result.
                if (!String.IsNullOrEmpty(error))
                {
                    throw new Exception(string.Format("行号 {0}, 项目【{1}】，列【{2}】\r\n 公式：{3}\r\n 错误信息：{4}", parRow.LineNumber, param.itemName, param.columnName, expresseion, error));
                }

                // Each referenced row becomes a Flee variable named by prefix and index; for
                // example C3 holds result[2].CurrentPeriodTotal.
                var context = new Flee.PublicTypes.ExpressionContext();
                decimal refRowValue = 0;
                foreach (var index in rowIndexList)
                {
                    if (columnType == Model.Enum.Report.ReportColumnType.CurrentPeriodTotal)
                    {
                        refRowValue = result[index - 1].CurrentPeriodTotal;
                    }
                    else if (columnType == Model.Enum.Report.ReportColumnType.CurrentYearTotal)
                    {
                        refRowValue = result[index - 1].CurrentYearTotal;
                    }

                    context.Variables.Add(string.Format("{0}{1}", param.prefix, index), refRowValue);
                }
                // The cleaned expression is compiled with these variables and evaluated as a
                // decimal.
                refRowValue = context.CompileGeneric<decimal>(expresseion).Evaluate();

                return refRowValue;
            }
            // A formula type not handled above gives 0.
            return 0;
        }

        /// <summary>
        /// 根据余额方向设置余额数据
        /// </summary>
        /// <param name="atypeRow"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private decimal SyTotalProcessing(Model.Report.FormulaReport.AtypeFormula atypeRow, decimal value)
        {
            // Both keeps the value as it is. Otherwise the result depends on the direction and the
            // sign of the value, and at most one of the BorrowOnly and non-BorrowOnly cases gets a
            // nonzero amount.
            if (atypeRow.ValueRule == Model.Enum.Report.ReportValueSource.Both)
            {
                return value;
            }

            // When Direction is true, a negative value goes to BorrowOnly as its absolute value,
            // and a value of zero or more goes to the other rules; for example -50 with BorrowOnly
            // gives 50.
            if (atypeRow.Direction)
            {
                if (value < 0)
                {
                    if (atypeRow.ValueRule == Model.Enum.Report.ReportValueSource.BorrowOnly)
                    {
                        return -value;
                    }
                    return 0;
                }
                else
                {
                    if (atypeRow.ValueRule == Model.Enum.Report.ReportValueSource.BorrowOnly)
                    {
                        return 0;
                    }
                    return value;
                }
            }
            else
            {
                if (value < 0)
                {
                    if (atypeRow.ValueRule != Model.Enum.Report.ReportValueSource.BorrowOnly)
                    {
                        return -value;
                    }
                    return 0;
                }
                else
                {
                    if (atypeRow.ValueRule != Model.Enum.Report.ReportValueSource.BorrowOnly)
                    {
                        return 0;
                    }
                    return value;
                }
            }
        }
    }
}
