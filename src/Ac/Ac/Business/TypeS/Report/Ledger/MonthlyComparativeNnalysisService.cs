/*
 * Builds a monthly comparison of debit and credit totals for one account and its sub-accounts.
 * GetList stores the query parameters in a field and then runs three steps in a fixed order. First
 * it finds the periods that contain the start and end dates. Next it creates one decimal column
 * for each calendar month between those periods. Last it fills two rows from a grouped voucher
 * query. The steps pass the parameters, the sorted period list and the result through instance
 * fields, so each step needs the one before it to have run.
 */
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Ac.Business.TypeS.Report.Ledger
{
    public partial class MonthlyComparativeNnalysisService : IMonthlyComparativeNnalysisService
    {
        /// <summary>
        /// Columns and ReportData on this object are replaced by SetColumnsAndDtStructure and then
        /// filled by SetVoucherData.
        /// </summary>
        MonthlyComparativeNnalysisDto result = new MonthlyComparativeNnalysisDto();
        MonthlyComparativeNnalysisQueryParams par;
        /// <summary>
        /// Holds the periods that contain the start and end dates, sorted by year and then by
        /// month.
        /// </summary>
        List<Models.Ac_Bas_Period_Db> periodList;

        public ObjResult<MonthlyComparativeNnalysisDto> GetList(MonthlyComparativeNnalysisQueryParams par)
        {
            // All three steps read par, so it must be stored before they run.
            this.par = par;
            QueryPeriodData();
            SetColumnsAndDtStructure();
            SetVoucherData();
            return new ObjResult<MonthlyComparativeNnalysisDto>(result);
        }

        private void QueryPeriodData()
        {
            periodList = DbManger.BizDb
                            .Union(
                                DbManger.Queryable<Models.Ac_Bas_Period_Db>()
                                .Where(p => p.FbeginData <= par.BillDateStart && par.BillDateStart <= p.FEndData)
                                .Select(p => new Models.Ac_Bas_Period_Db { FYear = p.FYear, FMonth = p.FMonth, FbeginData = p.FbeginData, FEndData = p.FEndData }),
                                DbManger.Queryable<Models.Ac_Bas_Period_Db>()
                                 .Where(p => p.FbeginData <= par.BillDateEnd && par.BillDateEnd <= p.FEndData)
                                 .Select(p => new Models.Ac_Bas_Period_Db { FYear = p.FYear, FMonth = p.FMonth, FbeginData = p.FbeginData, FEndData = p.FEndData })
                            ).ToList();
            // After sorting, index 0 is the earliest period and ^1 is the latest, which
            // SetColumnsAndDtStructure relies on. If neither date lies inside any period, the list
            // is empty and that indexing throws.
            periodList = periodList.OrderBy(p => p.FYear).ThenBy(p => p.FMonth).ToList();
        }

        private void SetColumnsAndDtStructure()
        {
            DateTime startDate = new DateTime((int)periodList[0].FYear, (int)periodList[0].FMonth, 1);

            DateTime endDate = new DateTime((int)periodList[^1].FYear, (int)periodList[^1].FMonth, 1);

            // Counts the months inclusively. For example, starting in month 11 of one year and
            // ending in month 2 of the next gives 1*12 + 2 - 11 + 1 = 4 columns.
            DateTime[] months = Enumerable.Range(0, (endDate.Year - startDate.Year) * 12 + endDate.Month - startDate.Month + 1).Select(p => startDate.AddMonths(p)).ToArray();
            result.Columns = new MonthlyComparativeNnalysisDto.Column[months.Length];

            var dt = new DataTable();
            dt.Columns.Add(new DataColumn("ProjectName"));
            var decimalType = typeof(decimal);
            int i = 0;
            foreach (var mon in months)
            {
                // DataField has no zero padding, and SetVoucherData builds the same
                // Total{year}M{month} name to find the column.
                result.Columns[i] = new MonthlyComparativeNnalysisDto.Column { Caption = $"{mon.Year}年{mon.Month}月", DataField = $"Total{mon.Year}M{mon.Month}" };
                dt.Columns.Add(new DataColumn(result.Columns[i].DataField, decimalType));
                i++;
            }
            result.ReportData = dt;
        }

        /// <summary>
        /// 借方发生额 and 贷方发生额 of the account and its sub-accounts (codes that start with its
        /// code), one column a period, from non-red vouchers dated in the query's range.
        /// </summary>
        private void SetVoucherData()
        {
            // Only the BillState and SourceType clauses are spliced into the text. By default only
            // state 3 is counted, and state 0 is added when IncludeUnbookkeptVouchers is set.
            // SourceType 2 is left out unless IncludingProfitVoucher is set. The account and date
            // values go in as parameters.
            string sql = $@"SELECT p.FYear, p.FMonth, SUM(b.BorrowTotal) AS BorrowTotal, SUM(b.LoanTotal) AS LoanTotal
                            FROM dbo.Ac_Bill_Voucher_Index a
                            JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid
                            JOIN dbo.Ac_Bas_Account c ON b.Aid = c.Id
                            JOIN dbo.Ac_Bas_Period p ON a.BillDate BETWEEN p.FbeginData AND p.FEndData AND p.Sid = a.Sid
                            WHERE a.Sid = @Sid AND a.BillDate BETWEEN @BillDateStart AND @BillDateEnd AND a.RedState = 0
                            AND {(par.IncludeUnbookkeptVouchers ? "a.BillState IN (0,3)" : "a.BillState = 3")}
                            {(par.IncludingProfitVoucher ? string.Empty : "AND a.SourceType != 2")}
                            AND c.Sid = @Sid AND c.UserCode LIKE (SELECT TOP 1 UserCode FROM dbo.Ac_Bas_Account WHERE Id = @Aid) + '%'
                            GROUP BY p.FYear, p.FMonth";
            // Both dates are formatted with the yyyy-MM-dd pattern before binding.
            var data = DbManger.Ado.GetDataTable(sql, new { Sid = par.Sid, BillDateStart = par.BillDateStart.Format("yyyy-MM-dd"), BillDateEnd = par.BillDateEnd.Format("yyyy-MM-dd"), Aid = par.Aid });

            var borrowRow = result.ReportData.NewRow();
            borrowRow["ProjectName"] = "借方发生额";
            var loanRow = result.ReportData.NewRow();
            loanRow["ProjectName"] = "贷方发生额";
            foreach (DataRow item in data.Rows)
            {
                string field = $"Total{Convert.ToInt32(item["FYear"])}M{Convert.ToInt32(item["FMonth"])}";
                // A period whose year and month have no matching column is skipped, because
                // writing to an unknown column on a DataRow throws.
                if (!result.ReportData.Columns.Contains(field))
                {
                    continue;
                }
                // A null SUM becomes 0. Months with no result row keep DBNull in both rows.
                borrowRow[field] = (item["BorrowTotal"] is DBNull ? 0m : Convert.ToDecimal(item["BorrowTotal"])).ToTotal();
                loanRow[field] = (item["LoanTotal"] is DBNull ? 0m : Convert.ToDecimal(item["LoanTotal"])).ToTotal();
            }
            // Both rows are always added, even when the query returns nothing.
            result.ReportData.Rows.Add(borrowRow);
            result.ReportData.Rows.Add(loanRow);
        }

        /// <summary>
        /// Builds a fixed sample with columns Total1 to Total4 and a single value in each row. Its
        /// local result hides the field, so GetList output is not affected.
        /// </summary>
        private ObjResult<MonthlyComparativeNnalysisDto> DemoTest()
        {
            MonthlyComparativeNnalysisDto result = new MonthlyComparativeNnalysisDto();

            result.Columns = new MonthlyComparativeNnalysisDto.Column[4];


            var dt = new DataTable();
            dt.Columns.Add(new DataColumn("ProjectName"));
            var decimalType = typeof(decimal);
            for (int i = 1; i < 5; i++)
            {
                result.Columns[i - 1] = new MonthlyComparativeNnalysisDto.Column { Caption = $"月份{i}", DataField = $"Total{i}" };
                dt.Columns.Add(new DataColumn($"Total{i}", decimalType));
            }

            var row = dt.NewRow();
            row["ProjectName"] = "借方发生额";
            row["Total1"] = (10.344m).ToTotal();
            dt.Rows.Add(row);
            var row_2 = dt.NewRow();
            row_2["ProjectName"] = "贷方发生额";
            row_2["Total2"] = (130.3424m).ToTotal();
            dt.Rows.Add(row_2);

            result.ReportData = dt;

            return new ObjResult<MonthlyComparativeNnalysisDto>(result);
        }
    }
}
