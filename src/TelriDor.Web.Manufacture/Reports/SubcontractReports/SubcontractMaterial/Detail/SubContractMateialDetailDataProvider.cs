/*
 * Feeds the subcontract material detail report one page at a time from the
 * Web_SearchSubcontractMaterialDetail procedure. Query turns the row offset into a page number and
 * normalises the sort field: it strips direction words, maps two special sort keys to column lists
 * and adds the direction after each column. It then passes the filters and reads back a row table,
 * a totals table and output parameters for row count and in/out sums. GetResultTable blanks
 * inbound quantity on outbound rows unless the product has child products. The sumData that Query
 * fills is later read by AddSummaryItems and DoSum.
 */
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Detail
{
    #region 数据实体

    /// <summary>
    /// 委外物料明细统计表数据查询源
    /// </summary>
    [Serializable]
    public class SubcontractMaterialDetailDataProvider : ReportSpDataSource<SubcontractMaterialDetailPageParams>
    {
        public SubcontractMaterialDetailDataProvider(SubcontractMaterialDetailPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, true)
        {
            // A non-positive PId, including the default 0 of an unset int, marks the first query
            // to be skipped.
            IsFirstSkipQuery = pageParams.PId <= 0;
        }

        public override void SetQueryParams(SubcontractMaterialDetailPageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            SqlDbParameters parameter = new SqlDbParameters();
            decimal pageindex = 1;
            if (count != 0)
                pageindex = Math.Ceiling((decimal)(first + 1) / count);
            if (queryParams.OrderField == null) queryParams.OrderField = "sortid";

            // Direction words and spaces are stripped from the lower-cased field, so "BillTime
            // DESC" becomes "billtime". The checks below can then compare exact lower-case names,
            // and OrderType alone supplies the direction.
            queryParams.OrderField = queryParams.OrderField.ToLower().Replace("asc", "");
            queryParams.OrderField = queryParams.OrderField.ToLower().Replace("desc", "");
            queryParams.OrderField = queryParams.OrderField.Replace(" ", "");

            if (queryParams.OrderField.Equals("costpricesort"))//单价排序--按单据日期倒叙，时间相同按单据ID顺序，ID相同按分录顺序，傻瓜版参数勾选==2按最后入库单价倒序
            {
                int typeCode = 0;
                typeCode = ApplicationUtil.GetCostingByPID(int.Parse(queryParams.PId.ToString()));
                // Uses the parameterless overload, which gives false when bas_ptype has no row for
                // PId. Together with costing types 1 and 3, a true result selects plain sortid
                // ordering. Otherwise the date-based list is used, with posttime replacing
                // BillTime under the option checked below.
                bool isbase = CheckBaseIsParent();
                var str = isbase || typeCode == 1 || typeCode == 3 ? "sortid" : "BillTime,ID,SortID";
                if (UserConfigSetting.Costing != 2 && UserConfigSetting.CostingOption == "2")//傻瓜版参数勾选==2按最后入库单价倒序
                {
                    str = isbase || typeCode == 1 || typeCode == 3 ? "sortid" : "posttime,ID,sortid";
                }
                queryParams.OrderField = str;
            }
            if (queryParams.OrderField.Equals("billtime"))//日期排序--按单据日期倒叙，时间相同按单据ID顺序，ID相同按分录顺序
            {
                var str = "BillTime,ID,SortID";
                queryParams.OrderField = str;
            }
            // Puts the direction before every comma so each column carries it. With OrderType
            // "desc", "BillTime,ID,SortID" becomes "BillTime desc ,ID desc ,SortID", and the
            // @sortfield line appends the final "desc".
            queryParams.OrderField = queryParams.OrderField.Replace(",", " " + queryParams.OrderType.AsEmptyIfNull() + " ,");

            parameter.Add("@OperatorId", SessionManager.EID);
            parameter.Add("@SID", queryParams.SId.AsEmptyIfNull());
            parameter.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());
            parameter.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            parameter.Add("@PID", queryParams.PId);
            parameter.Add("@DealBIDs", queryParams.DealBId.AsEmptyIfNull());
            parameter.Add("@PCIDs", queryParams.PcId.AsEmptyIfNull());
            parameter.Add("@BrandIDs", queryParams.BrandId.AsEmptyIfNull());
            parameter.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            parameter.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());
            parameter.Add("@EID", queryParams.EId.AsEmptyIfNull());

            parameter.Add("@sortfield", (queryParams.OrderField + " " + queryParams.OrderType.AsEmptyIfNull()));
            parameter.Add("@showRedWord", queryParams.ShowRedWord);
            parameter.Add("@PageNo", pageindex);
            parameter.Add("@PageSize", count);

            // Output parameters that the procedure fills with the total row count and the overall
            // inbound and outbound quantity sums, read back after the call.
            parameter.Add("@PageColumnCount", 0, DbType.Int32, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_kinqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_koutqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            System.Data.DataTable dt = null;
            DataTable[] ds;
            using (var context = DbContextFactory.Create())
            {
                ds = context.ExecuteProcedureEx("Web_SearchSubcontractMaterialDetail", parameter);
                // ds[0] holds the page rows, which GetResultTable adjusts before they are
                // returned. ds[1] holds totals for SumDataAdd, so the procedure must return at
                // least two tables.
                dt = GetResultTable(ds[0]);
            }
            DataTable sumTable = ds[1];
            // The item count and totals refresh when this page has rows. An empty page clears
            // sumData; its item count is already 0, as DoQuery resets it on every call.
            if (dt.Rows.Count > 0)
            {
                base.SetItemCount(parameter.Get<int>(("@PageColumnCount")));
                this.sumData.Clear();
                
                // rqty and cqty take the overall sums from the output parameters, under the same
                // names as the row columns GetResultTable edits. SumDataAdd then adds further
                // totals from sumTable.
                this.sumData.Add("rqty", parameter.Get<decimal>("sum_kinqty"));
                this.sumData.Add("cqty", parameter.Get<decimal>("sum_koutqty"));
                base.SumDataAdd(sumData, sumTable, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                this.sumData.Clear();
            }
            return dt;
        }
        /// <summary>
        /// 检查所选产品是否为上级产品（有下级）
        /// </summary>
        /// <returns></returns>
        private bool CheckBaseIsParent()
        {
            bool isbase = false;
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@pid", queryParams.PId);
                System.Data.DataTable checkbase = context.QueryDataTable("select top 1 sonnum from bas_ptype where pid=@pid", parms);
                if (checkbase != null && checkbase.Rows.Count > 0)
                {
                    if (checkbase.Rows[0]["sonnum"].ToString() != "0")
                    {
                        isbase = true;
                    }
                }
            }
            return isbase;
        }
        /// <summary>
        /// Rows are kept as returned when the product has child products. Otherwise any row with
        /// cqty above 0 gets rqty set to DBNull, so cqty 5 with rqty 5 ends as cqty 5 with an empty
        /// rqty. Rows with cqty 0, negative or empty keep their rqty.
        /// </summary>
        public DataTable GetResultTable(System.Data.DataTable dt)
        {
            //判断上级科目
            if (CheckBaseIsParent("bas_ptype"))
            {
                return dt;
            }
            //非上级科目，出库数量大于0时入库数量置空
            else
            {
                foreach (DataRow item in dt.Rows)
                {
                    // An empty or DBNull cqty, whose ToString is empty, counts as 0. Any other
                    // value must be stored as decimal for the cast to succeed.
                    decimal qty = string.IsNullOrEmpty(item["cqty"].ToString()) ? 0 : (decimal)item["cqty"];
                    if (qty > 0)
                    {
                        item["rqty"] = DBNull.Value;//入库数量置空
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Starts from true, so a missing row for PId counts as a parent and GetResultTable leaves
        /// its rows untouched. Only a sonnum of "0" gives false.
        /// </summary>
        protected bool CheckBaseIsParent(string tbName)
        {
            bool isbase = true;
            string selectsql = "select top 1 sonnum from " + tbName + " where pid = @typeid";
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@typeid", queryParams.PId);
            DataTable dtS = null;
            using (var context = DbContextFactory.Create())
            {
                dtS = context.QueryDataTable(selectsql, pars);
            }
            if (dtS != null && dtS.Rows.Count > 0)
            {
                if (dtS.Rows[0]["sonnum"].ToString() == "0")
                {
                    isbase = false;
                }
                else
                {
                    isbase = true;
                }
            }
            return isbase;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Adds nothing when sumData is empty, which is the state after a query whose page had
            // no rows.
            if (sumData.Count > 0)
            {
                items.Add("rqty", sumData["rqty"]);
                items.Add("cqty", sumData["cqty"]);
                base.AddSummaryItems(items, sumData, true, true, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
            }
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from the intRowCount entry of rowCount, 0 when absent, and the
            // totals are whatever the last Query left in sumData.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        public override string reportName()
        {
            return "委外物料明细表";
        }
        public override int GetType()
        {
            return 3;
        }
    }
    #endregion

    #region 页面模型
    /// <summary>
    /// 委外物料明细统计表页面参数
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SubcontractMaterialDetailPageParams : IPageParams
    {
        /// <summary>
        /// 产品编码
        /// </summary>
        public string SId { get; set; }
        /// <summary>
        /// 单据日期的开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据日期的结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PId { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBId { get; set; }

        /// <summary>
        /// 员工
        /// </summary>
        public string EId { get; set; }
        /// <summary>
        /// 产品类别
        /// </summary>
        public string PcId { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandId { get; set; }

        /// <summary>
        /// Bool类型的参数，用作开关。
        /// 显示停用
        /// </summary>
        public bool DisplayStop { get; set; }
        /// <summary>
        /// Bool类型的参数，用作开关。
        /// 显示零库存
        /// </summary>
        public bool DisplayZero { get; set; }

        /// <summary>
        /// Bool类型的参数，用作开关。
        /// 显示红字
        /// </summary>
        public bool ShowRedWord { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string OrderField { get; set; }
        /// <summary>
        /// 排序升降方式
        /// </summary>
        public string OrderType { get; set; }   
        /// <summary>
        /// 自由项
        /// </summary>
        public string ItemID { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public string GoodsNumber { get; set; }
    }
    #endregion
}
