/*
 * Builds a yearly income statement as a DataTable with one row per account, a year total and
 * twelve month columns. GetData stores the query parameters in a field and loads the account list
 * before DataProcessing runs, because GetBillData reads its filters from that field. GetBillData
 * returns one signed amount per account and month. DataProcessing turns these into leaf rows,
 * optional zero rows, and parent rows that add up their leaf descendants. It then sorts the rows
 * by code, indents them by level, and inserts income subtotal, expense subtotal and profit rows.
 */
using Ac.IBusiness.Report.Ledger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ac.Business.Core;
using Ac.Model.QueryParams.Accounting;
using Ac.Business.TypeS.Extension;
using Ac.Model.S3.Enum;
using System.Data.SqlClient;
using Models;

namespace Ac.Business.TypeS.Report.Ledger
{
    public class YearIncomeStatementService : IYearIncomeStatementService
    {
        /// <summary>
        /// Set on every GetData call and read later by GetBillData and DataProcessing, so one
        /// call's state lives in this instance.
        /// </summary>
        private YearIncomeStatementQueryParams par;
        /// <summary>
        /// Filled by GetAccountList and used for row labels, parent rollups and the income/expense
        /// split.
        /// </summary>
        private List<Ac_Bas_Account_Dto> atypeList;

        public ObjResult<DataTable> GetData(YearIncomeStatementQueryParams par)
        {
            this.par = par;
            //取得科目
            GetAccountList();
            // With no accounts, a default result is returned and no voucher query is run.
            if (atypeList.Count() == 0)
            {
                return new ObjResult<DataTable>();
            }
            return DataProcessing();
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        /// <returns></returns>
        private ObjResult<DataTable> DataProcessing()
        {
            List<Ac_Bill_Voucher_Item_Dto> billData = GetBillData();


            Dictionary<int, Ac_Bas_Account_Dto> dicAtype = new Dictionary<int, Ac_Bas_Account_Dto>();
            // Year total per account: an account with month 1 = 100 and month 3 = -20 gets 80.
            Dictionary<int, decimal> dicAtypeTotal = billData.GroupBy(p => p.Aid).Select(p => new { p.Key, Total = p.Sum(p1 => p1.Total) }).ToDictionary(p => p.Key, p1 => p1.Total);

            atypeList.ForEach(item =>
            {
                // Add throws if two accounts share an Id.
                dicAtype.Add(item.Id, item);
            });

            DataTable dt = new DataTable();
            Dictionary<string, Type> dicColumn = new Dictionary<string, Type>();
            dicColumn.Add("Aid", typeof(int));
            dicColumn.Add("FullName", typeof(string));
            dicColumn.Add("UserCode", typeof(string));
            dicColumn.Add("Leveal", typeof(int));
            dicColumn.Add("IsParent", typeof(int));
            dicColumn.Add("IsIncomeType", typeof(int));
            dicColumn.Add("Total", typeof(decimal));

            foreach (var item in dicColumn)
            {
                DataColumn column = new DataColumn(item.Key, item.Value);
                // Numeric columns default to 0, so unfilled months read as 0 and the later
                // decimal.Parse of cell text works.
                if (item.Value == typeof(long) || item.Value == typeof(int) || item.Value == typeof(decimal))
                {
                    column.DefaultValue = 0;
                }
                dt.Columns.Add(column);
            }
            //添加1-12期列
            for (int i = 1; i <= 12; i++)
            {
                var cloumn = new DataColumn($"Total{i}", typeof(decimal))
                {
                    DefaultValue = 0
                };
                dt.Columns.Add(cloumn);
            }
            //填充数据
            foreach (var group in billData.GroupBy(p => p.Aid, p => p))
            {
                // The indexer throws for an Aid missing from the account list; the voucher query
                // joins on the same account filter that GetAccountList uses, so every Aid has an
                // entry.
                Ac_Bas_Account_Dto atype = dicAtype[group.Key];
                DataRow dr = dt.NewRow();
                //填写科目信息
                DataRowAtypeProcess(dr, atype);
                dr["Total"] = dicAtypeTotal.ContainsKey(atype.Id) ? dicAtypeTotal[atype.Id] : decimal.Zero;
                foreach (var item in group)
                {
                    // The SQL groups by account and month, so each month cell is assigned once and
                    // not added to; an FMonth outside 1 to 12 would name a column that does not
                    // exist.
                    dr[$"Total{item.FMonth}"] = item.Total;
                }
                dt.Rows.Add(dr);
            }

            //临时table
            DataTable dtTemp = dt.Clone();
            // When the flag is set, leaf accounts with no voucher amounts are added as rows of
            // zeros.
            if (par.ShowAccountsWithTotalData)
            {
                foreach (var atype in atypeList.Where(p => p.SonNum == 0 && !dicAtypeTotal.Keys.Contains(p.Id)))
                {
                    DataRow dr = dtTemp.NewRow();
                    //填写科目信息
                    DataRowAtypeProcess(dr, atype);
                    dtTemp.Rows.Add(dr);
                }
            }
            //汇总上级科目数据
            var dtLeveal = dt.Clone();
            foreach (var atype in atypeList.Where(p => p.SonNum > 0))
            {
                DataRow dr = dtLeveal.NewRow();
                //填写科目信息
                DataRowAtypeProcess(dr, atype);
                //取得下级科目ID
                var sonAtypeId = atypeList.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(atype.TypeId)).Select(p => p.Id);
                dr["Total"] = billData.Where(p => sonAtypeId.Contains(p.Aid)).Sum(p => p.Total);
                var dic = billData.Where(p => sonAtypeId.Contains(p.Aid)).GroupBy(p => p.FMonth);
                foreach (var group in dic)
                {
                    dr[$"Total{group.Key}"] = group.Sum(p => p.Total);
                }
                // A parent with no leaf activity is kept only when zero rows are wanted.
                if (par.ShowAccountsWithTotalData || dic.Count() != 0)
                {
                    dtLeveal.Rows.Add(dr);
                }
            }
            // The tables have no primary key, so Merge appends the extra rows instead of matching
            // them.
            dt.Merge(dtTemp);
            dt.Merge(dtLeveal);

            DataView dv = new DataView(dt);
            // Sorting by UserCode puts a parent code before the longer codes that extend it. This
            // sort happens before padding, so the indentation does not change the order.
            dv.Sort = "UserCode asc";
            dt = dv.ToTable();
            //计算插入行
            int incomeIndex = -1;
            int count = 0;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var dr = dt.Rows[i];
                int leveal = int.Parse(dr["Leveal"].ToString());
                if (leveal > 1)
                {
                    string userCode = dr["UserCode"].ToString();
                    string name = dr["FullName"].ToString();
                    //基本信息填写
                    dr["UserCode"] = userCode.PadLeft(userCode.Length + (leveal - 1) * 2);
                    dr["FullName"] = name.PadLeft(name.Length + (leveal - 1) * 2);
                }
                // Records the first expense row after sorting; the income subtotal goes there,
                // between the income rows and the expense rows.
                if (incomeIndex == -1 && dr["IsIncomeType"].ToString() == "0")
                {
                    incomeIndex = i;
                }
            }
            // With no expense rows, the income subtotal goes at the top. count is larger than the
            // row count, so the two later InsertAt calls add the expense and profit rows at the
            // end of the table. Example: 10 rows, first expense at 5, so count is 16 and both rows
            // are appended.
            incomeIndex = incomeIndex == -1 ? 0 : incomeIndex;
            count = incomeIndex + 1 + dt.Rows.Count;
            DataRow drIncome = dt.NewRow();
            DataRow drExpense = dt.NewRow();
            DataRow drSum = dt.NewRow();

            //增加合计行
            {
                drIncome["FullName"] = "收入类合计";
                // Only leaf accounts are summed, so amounts are not counted again through the
                // parent rows.
                var sonAtypeId = atypeList.Where(p => p.SonNum == 0 && p.IsIncomeType).Select(p => p.Id);
                drIncome["Total"] = billData.Where(p => sonAtypeId.Contains(p.Aid)).Sum(p => p.Total);
                foreach (var group in billData.Where(p => sonAtypeId.Contains(p.Aid)).GroupBy(p => p.FMonth))
                {
                    drIncome[$"Total{group.Key}"] = group.Sum(p=>p.Total);
                }
            }
            {
                drExpense["FullName"] = "支出类合计";
                var sonAtypeId = atypeList.Where(p => p.SonNum == 0 && !p.IsIncomeType).Select(p => p.Id);
                drExpense["Total"] = billData.Where(p => sonAtypeId.Contains(p.Aid)).Sum(p => p.Total);
                foreach (var group in billData.Where(p => sonAtypeId.Contains(p.Aid)).GroupBy(p => p.FMonth))
                {
                    drExpense[$"Total{group.Key}"] = group.Sum(p => p.Total);
                }
            }
            drSum["FullName"] = "利润总计";
            // Profit is income minus expense, both for the year and for each month; income Total3
            // 500 and expense Total3 320 give 180. Months with no data read their default 0.
            drSum["Total"] = decimal.Parse(drIncome["Total"].ToString()) - decimal.Parse(drExpense["Total"].ToString());
            for (int i = 1; i <= 12; i++)
            {
                var columnsName = $"Total{i}";
                drSum[columnsName] = (decimal.Parse(drIncome[columnsName].ToString()) - decimal.Parse(drExpense[columnsName].ToString()));
            }

            dt.Rows.InsertAt(drIncome, incomeIndex);
            dt.Rows.InsertAt(drExpense, count);
            dt.Rows.InsertAt(drSum, count + 1);

            return new ObjResult<DataTable>(dt);
        }

        /// <summary>
        /// 科目数据处理
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="atype"></param>
        private void DataRowAtypeProcess(DataRow dr, Ac_Bas_Account_Dto atype)
        {
            // Copies the account fields into the row, storing IsParent and IsIncomeType as 0 or 1
            // to match the int columns.
            dr["Aid"] = atype.Id;
            dr["FullName"] = atype.FullName;
            dr["UserCode"] = atype.UserCode;
            dr["Leveal"] = atype.Leveal;
            dr["IsParent"] = atype.SonNum > 0 ? 1 : 0;
            dr["IsIncomeType"] = atype.IsIncomeType ? 1 : 0;
        }

        /// <summary> 
        /// 取得明细账 
        /// </summary> 
        /// <returns></returns> 
        private List<Ac_Bill_Voucher_Item_Dto> GetBillData()
        {
            // The fixed conditions use the requested year. Bill state 3 is required, or state 0 or
            // 3 when unbooked vouchers are included. The parameter values are formatted straight
            // into the SQL text.
            var where = " a.Sid = 2 AND fyear = {0} AND {1} AND a.RedState = 0 AND SourceType != 2  ";
            string sqlWhere = string.Empty;
            sqlWhere += string.Format(where, par.Year, par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ");

            // The optional department, unit and employee filters are each appended with AND
            // through PermissionFiltering.
            if (!par.IdDepartment.IsNullOrEmpty())
            {
                sqlWhere += $"  AND  {SqlFunExtension.PermissionFiltering(par.IdDepartment, "b.Did", BaseInfoType.Dtype)}";
            }
            if (!par.IdBtype.IsNullOrEmpty())
            {
                sqlWhere += $"  AND  {SqlFunExtension.PermissionFiltering(par.IdBtype, "b.Bid", BaseInfoType.Btype)}";
            }
            if (!par.IdEmployee.IsNullOrEmpty())
            {
                sqlWhere += $"  AND  {SqlFunExtension.PermissionFiltering(par.IdEmployee, "b.Eid", BaseInfoType.Etype)}";
            }

            // Income accounts sum LoanTotal minus BorrowTotal, and all others sum BorrowTotal
            // minus LoanTotal. The account is sorted into income or expense by the same UserCode
            // string comparison as in GetAccountList, so both lists classify accounts the same
            // way.
            var sql = $@"SELECT  b.Aid, a.FMonth, sum( case when c.IsIncomeType = 1 then b.LoanTotal - b.BorrowTotal else b.BorrowTotal - b.LoanTotal end ) as Total
                            FROM dbo.Ac_Bill_Voucher_Index a 
                            JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                            JOIN (
	                            select id, case when UserCode < '6401' then 1 else 0 end as IsIncomeType 
	                            from Ac_Bas_Account where sid = 2 and type = 6 and ParId !='00000' 
                            )c on b.Aid = c.Id
                            WHERE {sqlWhere} GROUP BY b.Aid ,a.FMonth ";
            return DbManger.SqlQueryable<Ac_Bill_Voucher_Item_Dto>(sql).ToList();
        }
        /// <summary>
        /// 取得账簿科目
        /// </summary>
        private void GetAccountList()
        {
            // Uses the same account filter as the join in GetBillData, and marks accounts whose
            // UserCode sorts below '6401' as income.
            string sql = $@"select Id,FullName,UserCode,SonNum, TypeId, Leveal,Direction , case when  UserCode < '6401' then 1 else 0 end as IsIncomeType from Ac_Bas_Account  where sid = 2 and type = 6 and ParId !='00000'";
            atypeList = DbManger.SqlQueryable<Ac_Bas_Account_Dto>(sql).ToList();
        }
    }
}
