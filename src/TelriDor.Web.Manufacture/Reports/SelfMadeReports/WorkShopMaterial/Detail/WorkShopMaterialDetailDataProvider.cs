/*
 * Supplies the paged rows of the workshop material detail report from the
 * Web_WorkShopMaterial_Detail stored procedure. Query turns the requested sort into a checked sort
 * string and passes it to the procedure with the filters and the page position. GetResultTable
 * then clears the in quantity on outgoing rows unless the item is a parent. Output parameters give
 * the total row count and the in and out quantity sums, which Query stores in sumData for DoSum
 * and AddSummaryItems to report later. The sums are therefore only current after a Query that
 * returned rows.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Detail
{
    [Serializable]
    public class WorkShopMaterialDetailDataProvider : ReportSpDataSource<WorkShopMaterialDetailPageParams>
    {
        public WorkShopMaterialDetailDataProvider(WorkShopMaterialDetailPageParams pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, false)
        {
            if (!string.IsNullOrEmpty(pageparam.PID))
            {
                IsFirstSkipQuery = false;//非外层菜单默认直接查询
            }
            else
            {
                IsFirstSkipQuery = true;//从菜单进入需外层默认设置默认值,不默认查询
            }
        }

        public override void SetQueryParams(WorkShopMaterialDetailPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();

            decimal pageNum = 1;
            // first is a zero-based row offset; for example, first 20 and count 10 give ceiling(21
            // / 10) = 3, which is rows 21 to 30. A count of 0 leaves page 1.
            if (count != 0)
            {
                pageNum = Math.Ceiling(((decimal)first + 1) / count);//当前页
            }
            if (queryParams.OrderField == null)
            {
                queryParams.OrderField = "sortid";
            }
            // The direction words and spaces are stripped, and only letters, digits, underscores
            // and commas may remain, because the field goes into the sort string given to the
            // procedure; anything else falls back to sortid.
            queryParams.OrderField = queryParams.OrderField.ToLower().Replace("asc", "");
            queryParams.OrderField = queryParams.OrderField.ToLower().Replace("desc", "");
            queryParams.OrderField = queryParams.OrderField.Replace(" ", "");
            if (!IsSortFieldList(queryParams.OrderField))
            {
                queryParams.OrderField = "sortid";
            }
            // Any direction other than asc or desc, in any letter case, becomes empty, which
            // leaves the default order.
            string orderType = queryParams.OrderType.AsEmptyIfNull().Trim();
            if (!orderType.Equals("asc", StringComparison.OrdinalIgnoreCase) && !orderType.Equals("desc", StringComparison.OrdinalIgnoreCase))
            {
                orderType = "";
            }

            // A cost price sort becomes a time-based order, unless the item is a parent or its
            // costing method is 1 or 3, in which case sortid is used.
            if (queryParams.OrderField.Equals("costpricesort"))
            {
                int costing = 0;
                if (!string.IsNullOrEmpty(this.queryParams.PID))
                {
                    // PID must be a whole number here, or int.Parse throws.
                    costing = GetCostingByPID(int.Parse(this.queryParams.PID));
                }
                //增加判断 父商品 排序仍然使用sortid
                bool isParent = CheckBaseIsParent();
                var sortField = isParent || costing == 1 || costing == 3 ? "sortid" : "BillTime,ID,sortid";
                if (UserConfigSetting.Costing != 2 && UserConfigSetting.CostingOption == "2")   //业务即时平均时
                {
                    sortField = isParent || costing == 1 || costing == 3 ? "sortid" : "posttime,ID,sortid";
                }

                queryParams.OrderField = sortField;
            }
            if (queryParams.OrderField.Equals("billtime"))
            {
                var sortField = "BillTime,ID,SortID";
                queryParams.OrderField = sortField;
            }
            // Puts the direction after every field except the last, which gets it at @sortfield;
            // for example, BillTime,ID,sortid with desc ends up as BillTime desc ,ID desc ,sortid
            // desc.
            queryParams.OrderField = queryParams.OrderField.Replace(",", " " + orderType + " ,");
            param.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            param.Add("@PID", queryParams.PID.AsEmptyIfNull());
            param.Add("@WID", queryParams.WID.AsEmptyIfNull());
            param.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            param.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());
            param.Add("@EID", queryParams.EID.AsEmptyIfNull());
            param.Add("@Brandid", queryParams.BrandID.AsEmptyIfNull());
            param.Add("@sortfield", queryParams.OrderField + " " + orderType);
            param.Add("@OperatorId", queryParams.OperatorId);
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());
            param.Add("@isshowstop", queryParams.HideStop);
            param.Add("@IsReporting", Convert.ToInt32(IsReporting));
            param.Add("@ptypeCategoryid", queryParams.PCID.AsEmptyIfNull());
            param.Add("@showRedWord", queryParams.ShowRedWord);
            param.Add("@PageNo", pageNum);
            param.Add("@PageSize", count);
            // Output parameters filled by the procedure: the total row count for paging and the in
            // and out quantity sums for the summary row.
            param.Add("@PageColumnCount", 0, DbType.Int32, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_kinqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_koutqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            DataTable[] ds = null;
            DataTable dt = null, dt_sum = null;
            using (var db = DbContextFactory.Create())
            {
                ds = db.ExecuteProcedureEx("Web_WorkShopMaterial_Detail", param);
                dt = GetResultTable(ds[0]);
            }
            // The second result table holds the other column sums passed to SumDataAdd.
            dt_sum = ds[1];
            // The item count and sums are only refreshed when this page has rows; otherwise they
            // keep the values of the previous query.
            if (dt.Rows.Count > 0)
            {
                this.SetItemCount(param.Get<int>("@PageColumnCount"));
                sumData.Clear();
                sumData.Add("rqty", param.Get<decimal>("sum_kinqty"));
                sumData.Add("cqty", param.Get<decimal>("sum_koutqty"));
                SumDataAdd(sumData, dt_sum, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return dt;
        }

        private static bool IsSortFieldList(string field)
        {
            // An empty field passes, since it has no character to fail the check.
            foreach (char c in field)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != ',')
                {
                    return false;
                }
            }
            return true;
        }

        public static int GetCostingByPID(int pid)
        {
            // Stays -1 when the product row is missing.
            int costing = -1;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@pid", pid);
                dynamic dynamicCosting = db.QueryFirstOrDefault("SELECT CostingMethod FROM dbo.Bas_PType WHERE pid=@pid", param);
                if (dynamicCosting != null)
                {
                    costing = dynamicCosting.CostingMethod;
                }
            }
            return costing;
        }

        #region 是否是商品类别

        private bool CheckBaseIsParent()
        {
            bool isParent = false;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@pid", queryParams.PID);
                DataTable dt = db.QueryDataTable("select top 1 sonnum from bas_ptype where pid=@pid", param);
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["sonnum"].ToString() != "0")
                {
                    isParent = true;
                }
            }
            return isParent;
        }
        #endregion

        #region 组装数据
        public DataTable GetResultTable(DataTable dt)
        {
            // Uses the string overload, which treats a PID missing from bas_ptype as a parent and
            // returns the rows untouched; the parameterless check treats a missing PID as a leaf
            // instead.
            if (CheckBaseIsParent("bas_ptype"))
            {
                return dt;
            }
            foreach (DataRow dr in dt.Rows)
            {
                // An empty cqty counts as 0; on any row with a positive out quantity, the in
                // quantity is set to DBNull so that only one side shows.
                var cqty = string.IsNullOrEmpty(dr["cqty"].ToString()) ? (decimal)0 : (decimal)dr["cqty"];
                if (cqty > 0)
                {
                    dr["rqty"] = DBNull.Value;
                }
            }
            return dt;
        }

        protected bool CheckBaseIsParent(string tbName)
        {
            bool ret = true;
            // Only the PID is passed as a parameter; the table name becomes part of the SQL text.
            string sql = @"select top 1 sonnum from " + tbName + " where pid = @typeid";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@typeid", queryParams.PID.AsEmptyIfNull());
            DataTable temptable = null;
            using (var db = DbContextFactory.Create())
            {
                temptable = db.QueryDataTable(sql, param);
            }
            if (temptable != null && temptable.Rows.Count > 0)
            {
                if (temptable.Rows[0]["sonnum"].ToString() == "0")
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }

        public DataRow GetPreDateQtyAndTotal()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", queryParams.OperatorId);
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@PID", queryParams.PID.AsEmptyIfNull());
            param.Add("@KID", queryParams.WID.AsEmptyIfNull());
            param.Add("@EID", queryParams.EID.AsEmptyIfNull());
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());
            DataTable dt = null;
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Gp_GetPreDateQtyOrTotal", param, commandType: CommandType.StoredProcedure, retainConnectionOpenAfterCommand: false);
            }
            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Nothing is added until a Query with rows has filled sumData.
            if (sumData.Count > 0)
            {
                items.Add("rqty", sumData["rqty"]);
                items.Add("cqty", sumData["cqty"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the sums gathered by the last Query instead of running a separate sum query.
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }

        public override string reportName()
        {
            return "车间物料明细表";
        }

        public override int GetType()
        {
            return 3;
        }
        #endregion
    }
}
