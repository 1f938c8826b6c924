/*
 * Builds a departmental income statement as a DataTable with one row per account, one decimal
 * column per department, and income, expense and profit total rows. GetData stores the query
 * parameters and loads departments and accounts into fields, returning an empty result if either
 * list is empty. DataProcessing then pulls voucher totals per account and department through
 * GetBillData and fills the table. Leaf accounts take their figures directly from those totals,
 * while parent accounts sum their leaf descendants matched by TypeId prefix. Rows are sorted by
 * UserCode and indented by level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Ac.Business.TypeS.Extension;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Models;
namespace Ac.Business.TypeS.Report.Ledger
{
    public class DepartmentalIncomeStatementService : IDepartmentalIncomeStatementService
    {
        /// <summary>
        /// Per-call state: GetData sets par and the two loaders fill the lists, which every later
        /// private method reads until the next GetData call.
        /// </summary>
        DepartmentalIncomeStatementQueryParams par;
        List<Ac_Bas_Account_Dto> atypeList;
        List<S3_Bas_Department_Dto> dtypeList;

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public ObjResult<DepartmentalIncomeStatementDto> GetData(DepartmentalIncomeStatementQueryParams par)
        {
            this.par = par;

            //査部门列表
            GetDepartmentalList();
            // Stopping here also protects GetBillData, whose Did IN (...) clause is built from
            // these department ids.
            if (dtypeList.Count() == 0)
            {
                return new ObjResult<DepartmentalIncomeStatementDto>();
            }

            //查科目列表
            GetAccountList();
            if (atypeList.Count() == 0)
            {
                return new ObjResult<DepartmentalIncomeStatementDto>();
            }

            return DataProcessing();

        }

        /// <summary>
        /// 数据处理数据
        /// </summary>
        private ObjResult<DepartmentalIncomeStatementDto> DataProcessing()
        {
            DepartmentalIncomeStatementDto data = new DepartmentalIncomeStatementDto();
            // One row per account and department pair, already signed by GetBillData according to
            // the account's income flag.
            List<Ac_Bill_Voucher_Item_Dto> bills = GetBillData();

            //处理列名
            data.Columns = new Dictionary<string, string>();

            // 科目字典
            Dictionary<int, Ac_Bas_Account_Dto> dicAtype = new Dictionary<int, Ac_Bas_Account_Dto>();

            // 所有子科目数据总计
            Dictionary<int, decimal> dicAtypeTotal = bills.GroupBy(p => p.Aid).Select(p => new { Aid = p.Key, Total = p.Sum(p1 => p1.Total) }).ToDictionary(p => p.Aid, p1 => p1.Total);

            // Add throws on a duplicate account Id, so atypeList must hold each Id once.
            atypeList.ForEach(item =>
            {
                dicAtype.Add(item.Id, item);
            });

            #region 整体处理



            DataTable dtDetails = new DataTable();

            //添加固定列值
            Dictionary<string, Type> fixedColumns = new Dictionary<string, Type>();
            fixedColumns.Add("Aid", typeof(int));
            fixedColumns.Add(nameof(Ac_Bas_Account_Dto.FullName), typeof(string));
            fixedColumns.Add(nameof(Ac_Bas_Account_Dto.UserCode), typeof(string));
            fixedColumns.Add(nameof(Ac_Bas_Account_Dto.Leveal), typeof(int));
            fixedColumns.Add("IsParent", typeof(int));
            fixedColumns.Add(nameof(Ac_Bas_Account_Dto.IsIncomeType), typeof(int));
            fixedColumns.Add("BalanceTotal", typeof(decimal));

            foreach (KeyValuePair<string, Type> item in fixedColumns)
            {
                DataColumn dc = new DataColumn(item.Key, item.Value);
                // Only int and decimal occur in fixedColumns; numeric columns default to 0 so
                // unset cells parse as 0 in the totals below.
                if (item.Value == typeof(long) || item.Value == typeof(int) || item.Value == typeof(decimal))
                {
                    dc.DefaultValue = 0;
                }
                dtDetails.Columns.Add(dc);
            }
            //添加部门值
            dtypeList.ForEach(item =>
            {
                // data.Columns maps each department column name to its display name, e.g.
                // department 12 gives key DzTotal12.
                data.Columns.Add("DzTotal" + item.did, item.fullname);

                DataColumn allotted = new DataColumn("DzTotal" + item.did, typeof(decimal));
                allotted.DefaultValue = 0;
                dtDetails.Columns.Add(allotted);
            });

            //添加列数据
            foreach (var item in bills.GroupBy(p => p.Aid, p => p))
            {
                // Bill Aids come from a join using the same account filter as GetAccountList; an
                // Aid absent from dicAtype would throw KeyNotFoundException here.
                Ac_Bas_Account_Dto atype = dicAtype[item.Key];
                DataRow dr = dtDetails.NewRow();
                DataRowAtypeProcess(dr, atype);

                dr["BalanceTotal"] = dicAtypeTotal.ContainsKey(atype.Id) ? dicAtypeTotal[atype.Id] : 0;

                foreach (Ac_Bill_Voucher_Item_Dto subItem in item)
                {
                    // The SQL groups by Aid and Did, so each department cell is written at most
                    // once per row.
                    dr["DzTotal" + subItem.Did] = subItem.Total;
                }



                dtDetails.Rows.Add(dr);
            }

            #endregion


            #region 分开处理数据（用于合并排序一起输出）


            #region 1级科目数据（使用筛选）

            //包含1级科目不为零数据 及 1级科目为零数据(使用筛选)
            DataTable dtDetailsSon_0 = dtDetails.Clone();
            // With ShowAccountsWithTotalData set, leaf accounts (SonNum 0) with no voucher totals
            // still get a row whose amounts stay at 0; otherwise they are left out.
            if (par.ShowAccountsWithTotalData)
            {
                foreach (Ac_Bas_Account_Dto atype in atypeList.Where(p => p.SonNum == 0 && !dicAtypeTotal.Keys.Contains(p.Id)))
                {
                    DataRow dr = dtDetailsSon_0.NewRow();
                    DataRowAtypeProcess(dr, atype);
                    dtDetailsSon_0.Rows.Add(dr);
                }
            }
            #endregion


            #region 2级科目数据（使用合计）

            DataTable dtDetailsSon_1 = dtDetails.Clone();
            // Parent accounts are not read from the bills directly but rebuilt from their leaf
            // descendants.
            foreach (Ac_Bas_Account_Dto atype in atypeList.Where(p => p.SonNum > 0))
            {
                DataRow dr = dtDetailsSon_1.NewRow();
                DataRowAtypeProcess(dr, atype);

                //科目计算
                IEnumerable<int> sonAtypeId = atypeList.Where(p => p.SonNum == 0 && p.TypeId.StartsWith(atype.TypeId)).Select(p => p.Id);

                dr["BalanceTotal"] =
                    bills.Where(p => sonAtypeId.Contains(p.Aid)).Sum(p => p.Total);


                IEnumerable<IGrouping<int, Ac_Bill_Voucher_Item_Dto>> itemss = bills.Where(p => sonAtypeId.Contains(p.Aid)).GroupBy(p => p.Did);

                foreach (var item in itemss)
                {
                    dr["DzTotal" + item.Key] = item.Sum(p => p.Total);
                }

                // A parent with no voucher lines beneath it is kept only when
                // ShowAccountsWithTotalData is set.
                if (par.ShowAccountsWithTotalData || itemss.Count() != 0)
                {
                    dtDetailsSon_1.Rows.Add(dr);
                }
            }

            #endregion


            // No primary key is set on these tables, so Merge appends the rows rather than
            // matching them to existing ones.
            dtDetails.Merge(dtDetailsSon_0);
            dtDetails.Merge(dtDetailsSon_1);

            DataView dv = new DataView(dtDetails);

            #endregion


            dv.Sort = nameof(Ac_Bas_Account_Dto.UserCode) + " ASC";

            // ToTable copies rows in sorted order, so the indexes used below follow UserCode
            // order.
            dtDetails = dv.ToTable();

            #region 调整科目编号与名称的样式(调整插入位置)

            int incomePosition = -1;//收入类插入位置
            int payPositon = 0;//支出类插入位置
            for (int i = 0; i < dtDetails.Rows.Count; i++)
            {
                DataRow dr = dtDetails.Rows[i];

                int level = int.Parse(dr["Leveal"].ToString());
                if (level > 1)
                {
                    string userCode = dr["UserCode"].ToString();
                    string fullName = dr["FullName"].ToString();
                    // Adds two spaces per level above 1: a level-3 code 660201 becomes four spaces
                    // followed by 660201.
                    dr["UserCode"] = userCode.PadLeft(userCode.Length + (level - 1) * 2);
                    dr["FullName"] = fullName.PadLeft(fullName.Length + (level - 1) * 2);
                }

                // The income flag is 1 for UserCode below '6401', so in UserCode order income
                // accounts normally come first; this records the first non-income row, where the
                // income total is inserted.
                if (incomePosition == -1 && dr["IsIncomeType"].ToString() == "0")
                {
                    incomePosition = i;
                }
            }
            // With no non-income row, the position falls back to 0.
            incomePosition = incomePosition == -1 ? 0 : incomePosition;
            // payPositon always exceeds the row count, even after the income total adds one row,
            // and InsertAt appends such rows at the end. Example: 5 rows with the first non-income
            // row at 3 gives 3 and 9, placing totals at indexes 3, 6 and 7.
            payPositon = incomePosition + 1 + dtDetails.Rows.Count;

            #endregion


            // NewRow gives these rows the table's columns with 0 defaults, so departments without
            // income or expense bills still parse as 0 below.
            DataRow drSumIncome = dtDetails.NewRow();
            DataRow drSumPay = dtDetails.NewRow();
            DataRow drSumProfit = dtDetails.NewRow();
            #region 添加合计行
            {
                // Only leaf accounts are summed, since parent rows already aggregate their leaves
                // and would be counted twice.
                drSumIncome["FullName"] = "收入类合计";

                //科目计算
                IEnumerable<int> sonAtypeId = atypeList.Where(p => p.SonNum == 0 && p.IsIncomeType).Select(p => p.Id);
                //合计
                drSumIncome["BalanceTotal"] =
                    bills.Where(p => sonAtypeId.Contains(p.Aid)).Sum(p => p.Total);
                //部门合计
                foreach (var item in bills.Where(p => sonAtypeId.Contains(p.Aid)).GroupBy(p => p.Did))
                {
                    drSumIncome["DzTotal" + item.Key] = item.Sum(p => p.Total);
                }
            }
            {
                drSumPay["FullName"] = "支出类合计";

                //科目计算
                IEnumerable<int> sonAtypeId = atypeList.Where(p => p.SonNum == 0 && !p.IsIncomeType).Select(p => p.Id);
                //合计
                drSumPay["BalanceTotal"] =
                    bills.Where(p => sonAtypeId.Contains(p.Aid)).Sum(p => p.Total);
                //部门合计
                foreach (var item in bills.Where(p => sonAtypeId.Contains(p.Aid)).GroupBy(p => p.Did))
                {
                    drSumPay["DzTotal" + item.Key] = item.Sum(p => p.Total);
                }

                //利润总计
                drSumProfit["FullName"] = "利润总计";
                // Profit is income total minus expense total, e.g. 1000 and 600 give 400.
                drSumProfit["BalanceTotal"] =
                            decimal.Parse(drSumIncome["BalanceTotal"].ToString()) - decimal.Parse(drSumPay["BalanceTotal"].ToString());

                // Looping over dtypeList sets every department column, including those without
                // bills, where both defaults of 0 give 0.
                dtypeList.ForEach(item =>
                {
                    string columnName = "DzTotal" + item.did;
                    drSumProfit[columnName] =
                        decimal.Parse(drSumIncome[columnName].ToString()) - decimal.Parse(drSumPay[columnName].ToString());
                });



            }

            #endregion


            //添加合计行(使用插入方式添加行，若使用合并会导致列顺序不一样)
            dtDetails.Rows.InsertAt(drSumIncome, incomePosition);
            dtDetails.Rows.InsertAt(drSumPay, payPositon);
            dtDetails.Rows.InsertAt(drSumProfit, payPositon + 1);

            data.Data = dtDetails;
            return new ObjResult<DepartmentalIncomeStatementDto>(data);
        }


        /// <summary>
        /// 科目数据处理
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="atype"></param>
        private void DataRowAtypeProcess(DataRow dr, Ac_Bas_Account_Dto atype)
        {
            // Copies only the account's descriptive fields; callers fill the amounts. Booleans
            // become 1 or 0 to fit the int columns.
            dr["Aid"] = atype.Id;
            dr[nameof(Ac_Bas_Account_Dto.FullName)] = atype.FullName;
            dr[nameof(Ac_Bas_Account_Dto.UserCode)] = atype.UserCode;
            dr[nameof(Ac_Bas_Account_Dto.Leveal)] = atype.Leveal;
            dr["IsParent"] = atype.SonNum > 0 ? 1 : 0;
            dr[nameof(Ac_Bas_Account_Dto.IsIncomeType)] = atype.IsIncomeType ? 1 : 0;
        }

        /// <summary>
        /// 获取凭证数据
        /// </summary>
        /// <returns></returns>
        private List<Ac_Bill_Voucher_Item_Dto> GetBillData()
        {
            // The condition is built by concatenating values: dates as yyyy-MM-dd, BillState 0 or
            // 3 when unbookkept vouchers are included and 3 otherwise, RedState 0 only, SourceType
            // 2 excluded, and only the loaded departments.
            string whereA = string.Empty;

            //公共条件
            {
                //公共
                whereA += string.Format(" a.Sid = {0} AND a.BillDate BETWEEN '{1}'AND  '{2}'" +
                    " AND {3} AND a.RedState = 0 AND SourceType != 2 AND b.Did IN ( ",
                    par.Sid,
                    par.BillDateStart.Format("yyyy-MM-dd"),
                    par.BillDateEnd.Format("yyyy-MM-dd"),
                    par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ");


                // GetData returns early on an empty dtypeList, so this IN list always has at least
                // one id.
                whereA += string.Join(",", dtypeList.Select(s => s.did).ToArray()) + ")";
            }

            // Totals per Aid and Did are LoanTotal minus BorrowTotal for accounts with UserCode
            // below '6401' and BorrowTotal minus LoanTotal for the rest. The account subquery
            // repeats GetAccountList's filter and income rule so both sides agree.
            List<Ac_Bill_Voucher_Item_Dto> datas = DbManger.SqlQueryable<Ac_Bill_Voucher_Item_Dto>(
                string.Format(@"SELECT  b.Aid, b.Did, sum( case when c.IsIncomeType = 1 then b.LoanTotal - b.BorrowTotal else b.BorrowTotal - b.LoanTotal end ) as Total
                            FROM dbo.Ac_Bill_Voucher_Index a 
                            JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                            JOIN (
	                            select id, case when UserCode < '6401' then 1 else 0 end as IsIncomeType 
	                            from Ac_Bas_Account where sid = {1} and type = 6 and ParId !='00000' 
                            )c on b.Aid = c.Id
                            WHERE {0} GROUP BY b.Aid ,b.Did ", whereA, par.Sid)).ToList();
            return datas;
        }

        /// <summary>
        /// 查科目列表
        /// </summary>
        private void GetAccountList()
        {
            // IsIncomeType is derived in SQL by string comparison of UserCode with '6401', the
            // same rule GetBillData uses when signing totals.
            string sql = string.Format(@"
               select Id,FullName,UserCode,SonNum, TypeId, Leveal,Direction , case when  UserCode < '6401' then 1 else 0 end as IsIncomeType from Ac_Bas_Account 
                where sid = {0} and type = 6 and ParId !='00000'", par.Sid);
            atypeList = DbManger.SqlQueryable<Ac_Bas_Account_Dto>(sql).ToList();
        }

        /// <summary>
        /// 查部门列表
        /// </summary>
        private void GetDepartmentalList()
        {
            // The condition comes from the PermissionFiltering extension on par.IdDepartment; the
            // resulting list drives both the report columns and the department filter in
            // GetBillData.
            string sql = string.Format(string.Format(@" SELECT Did,FullName FROM Bas_Department WHERE {0}",
                par.IdDepartment.PermissionFiltering("Did", Model.S3.Enum.BaseInfoType.Dtype, true)), new object[] { });
            dtypeList = DbManger.SqlQueryable<S3_Bas_Department_Dto>(sql).ToList();
        }


    }
}
