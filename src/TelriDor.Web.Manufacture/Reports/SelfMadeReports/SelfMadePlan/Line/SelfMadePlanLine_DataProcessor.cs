/*
 * Fetches one page of the production plan line report from Web_SearchSelfMadePlanBillLine and
 * keeps its totals. Query turns the base class's first-row index and page size into a page number.
 * It sends the filters from SelfMadePlanLinePageParams together with the session employee ID, and
 * expects two result tables back: the page rows and a single totals row. Query copies those totals
 * into the shared sumData, which DoSum hands back with the item count and AddSummaryItems turns
 * into summary entries. The same file defines the parameter model that the line page binds.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Line
{
    [Serializable]
    internal class SelfMadePlanLineDataProvider : SpDataProviderBase<SelfMadePlanLinePageParams>
    {
        /// <summary>
        /// Replaced by the procedure's result on each Query, with index 0 holding the page rows and
        /// index 1 the totals.
        /// </summary>
        DataTable[] table = new DataTable[2];
        public SelfMadePlanLineDataProvider(SelfMadePlanLinePageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // Set to false here, whereas the list provider leaves this value as the base class
            // sets it.
            base.IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(SelfMadePlanLinePageParams argument)
        {
            base.queryParams = argument;
        }
        protected override System.Data.DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();

            decimal page = 1;
            if (count != 0)
            {
                // Converts a zero-based start index into a one-based page number. First 0 with
                // count 20 gives page 1, and first 20 gives 21/20 rounded up, which is 2. A count
                // of 0 keeps page 1 and sends PageSize 0.
                page = Math.Ceiling((first + 1.0M) / count);
            }

            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@Parid", this.queryParams.ParId.AsEmptyIfNull());
            p.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            p.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            p.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            p.Add("@PlanStartDate", this.queryParams.PlanStartDate.AsEmptyIfNull());
            p.Add("@PlanEndDate", this.queryParams.PlanEndDate.AsEmptyIfNull());
            p.Add("@WIDs", this.queryParams.Wid.AsEmptyIfNull());
            p.Add("@EIDs", this.queryParams.Eid.AsEmptyIfNull());
            p.Add("@PIDs", this.queryParams.Pid.AsEmptyIfNull());
            p.Add("@PCIDs", this.queryParams.PCid.AsEmptyIfNull());
            p.Add("@BrandIDs", this.queryParams.BrandId.AsEmptyIfNull());
            // The four status strings are sent without AsEmptyIfNull, unlike the text filters. The
            // name @TasktStatus has to match the procedure exactly as spelled.
            p.Add("@AuditStatus", this.queryParams.AuditState);
            p.Add("@TasktStatus", this.queryParams.TaskState);
            p.Add("@AbortStatus", this.queryParams.AbortState);
            p.Add("@DoneStatus", this.queryParams.DoneState);
            p.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            p.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            p.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            p.Add("@PageNo", page);
            p.Add("@PageSize", count);
            // An output parameter that the procedure fills during the call.
            p.Add("@ColumnCount", null, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);

            using (var dbContext = DbContextFactory.Create())
            {
                table = dbContext.ExecuteProcedureEx("Web_SearchSelfMadePlanBillLine", p);
            }

            // The output value is read after the context is disposed and handed to SetItemCount as
            // the total item count.
            SetItemCount(p.Get<Int32>("@ColumnCount"));

            // Cleared first, so totals from an earlier page don't remain when this page comes back
            // without rows.
            sumData.Clear();

            // Totals are read from table[1] only when table[0] has rows, and table[1] must then
            // hold at least one row or Rows[0] throws. An empty page leaves sumData empty.
            if (table[0].Rows.Count > 0)
            {
                var row = table[1].Rows[0];
                sumData.Add("qty", row["qty"]);
                sumData.Add("stopqty", row["stopqty"]);
                sumData.Add("taskqty", row["taskqty"]);
                sumData.Add("reachqty", row["reachqty"]);
                sumData.Add("floatqty", row["floatqty"]);
                sumData.Add("stopfloatqty", row["stopfloatqty"]);
                sumData.Add("taskfloatqty", row["taskfloatqty"]);
                sumData.Add("reachfloatqty", row["reachfloatqty"]);
            }
            return table[0];
        }

        /// <summary>
        /// An empty sum adds nothing. Otherwise the eight quantity totals are added under the same
        /// keys that Query stores.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, Galbenia.Web.Script.IHashObject sum)
        {
            if (sum.Count <= 0)
                return;

            items.Add("qty", sum["qty"]);
            items.Add("stopqty", sum["stopqty"]);
            items.Add("taskqty", sum["taskqty"]);
            items.Add("reachqty", sum["reachqty"]);
            items.Add("floatqty", sum["floatqty"]);
            items.Add("stopfloatqty", sum["stopfloatqty"]);
            items.Add("taskfloatqty", sum["taskfloatqty"]);
            items.Add("reachfloatqty", sum["reachfloatqty"]);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from the base class's rowCount entry intRowCount, not from the
            // @ColumnCount value.
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }
    }

    /// <summary>
    /// Holds the line page's filters as strings, including IDs and status codes. Query sends the
    /// date, ID, text and status values from this model to the procedure.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadePlanLinePageParams : PageBaseParams
    {

        public int QuerySourceType { get; set; }
        /// <summary>
        /// 单据起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 计划起始日期
        /// </summary>
        public string PlanStartDate { get; set; }

        /// <summary>
        /// 计划结束日期
        /// </summary>
        public string PlanEndDate { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        public string Wid { get; set; }

        /// <summary>
        /// 经手人Id
        /// </summary>
        public string Eid { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        /// 分类Id
        /// </summary>
        public string PCid { get; set; }

        /// <summary>
        /// 品牌Id
        /// </summary>
        public string BrandId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 审核状态值         -1：全部，1：未审核，2：已审核，3：审核中
        /// </summary>
        public string AuditState { get; set; }

        /// <summary>
        /// 终止状态值         -1：全部，0：未终止，1：已终止
        /// </summary>
        public string AbortState { get; set; }

        /// <summary>
        /// 报工状态值         -1：全部，1：未报工，2：报工中，3：已完成
        /// </summary>
        public string TaskState { get; set; }

        /// <summary>
        /// 完工状态值         -1：全部，1：未完工，2：完工中，3：已完成
        /// </summary>
        public string DoneState { get; set; }

        /// <summary>
        /// 上级分类Id
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WFullname { get; set; }

        /// <summary>
        /// 经手人名字
        /// </summary>
        public string EFullname { get; set; }

        /// <summary>
        /// 商品名字
        /// </summary>
        public string PFullname { get; set; }

        /// <summary>
        /// 分类名字
        /// </summary>
        public string PCFullname { get; set; }

        /// <summary>
        /// 品牌名字
        /// </summary>
        public string BrandFullname { get; set; }
    }
}
