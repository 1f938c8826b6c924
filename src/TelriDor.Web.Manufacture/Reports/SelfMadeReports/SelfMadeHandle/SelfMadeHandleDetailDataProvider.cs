/*
 * Serves the handover-detail report by calling the stored procedure Web_SearchHandleDetail with
 * the user's filters, the current operator and paging values, and returns the procedure's first
 * result set as the page of rows. Its second result set carries the total row count and the column
 * totals. Query stores the count through SetItemCount and copies the totals into the shared
 * sumData. DoSum and AddSummaryItems only read sumData back, so they reflect the most recent
 * Query, and they show no totals when that page was empty.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Web.Script;

using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using Math = System.Math;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeHandle
{
    /// <summary>
    /// 自制工序交接数据源
    /// </summary>
    [Serializable]
    public class SelfMadeHandleDetailDataProvider:ReportSpDataSource<SelfMadeHandleDetaiParam>
    {
        /// <summary>
        /// 构造 
        /// </summary>
        /// <param name="argument"></param>
        public SelfMadeHandleDetailDataProvider(SelfMadeHandleDetaiParam argument) : base(ConnectionUtils.GetSessionConnectionString,argument, true)
        {
            
        }
        /// <summary>
        /// 报表名
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            return "工序交接明细表";
        }
        /// <summary>
        /// 汇总纪录数据
        /// </summary>
        /// <param name="itemCount">记录数量</param>
        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count is the base rowCount entry "intRowCount", or 0 when it is missing;
            // the totals are whatever the last Query left in sumData.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
      
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            var toreturn = new DataTable[2];
            SqlDbParameters sqlDbParameters = new SqlDbParameters();

            
            decimal pageNo = 1;
            if (count != 0)
            {
                // Converts the zero-based first row index into a one-based page number: first 20
                // with count 10 gives ceil(21 / 10) = 3. When count is 0 the division is skipped
                // and page 1 is used.
                pageNo = Math.Ceiling((first + 1) / (decimal)count);
            }

            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            sqlDbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlDbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sqlDbParameters.Add("@WIDs", queryParams.WID.AsEmptyIfNull());
            sqlDbParameters.Add("@EIDs", queryParams.EID.AsEmptyIfNull());
            sqlDbParameters.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            sqlDbParameters.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            sqlDbParameters.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            // From here on, filters are passed without AsEmptyIfNull, so an unset value is sent as
            // null rather than as an empty string.
            sqlDbParameters.Add("@AuditStatus", queryParams.AuditState);
            sqlDbParameters.Add("@ProcedureIds", queryParams.ProcedureId);
            sqlDbParameters.Add("@NextPrId", queryParams.NextPrId);
            sqlDbParameters.Add("@orderbillcode", queryParams.OrderBillcode);
            sqlDbParameters.Add("@taskbillcode", queryParams.TaskBillcode);
            sqlDbParameters.Add("@DiyConditon", queryParams.DiyConditon);
            sqlDbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            sqlDbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sqlDbParameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            sqlDbParameters.Add("@ShowType", queryParams.ShowType);
            sqlDbParameters.Add("@Remarks", queryParams.Remarks);
            sqlDbParameters.Add("@ProcedureType", queryParams.ProcedureType);
            sqlDbParameters.Add("@DispatchBillcode", queryParams.DispatchBillcode);
            sqlDbParameters.Add("@HasZero", queryParams.HasZero);
            sqlDbParameters.Add("@PageNo", pageNo);
            sqlDbParameters.Add("@PageSize", count);
            // The process and next-process warehouse filters are sent only for ShowType 0, the
            // parent level; for any other ShowType the procedure gets no such parameters.
            if (queryParams.ShowType == 0)
            {
                sqlDbParameters.Add("@ProcWids", queryParams.ProcWids);
                sqlDbParameters.Add("@NextWids", queryParams.NextWids);
            }
            using (var db = DbContextFactory.Create())
            {
                // Result set 0 holds the page of detail rows, and result set 1 holds one row of
                // totals plus "count". The context is disposed as soon as the call returns.
                toreturn = db.ExecuteProcedureEx("Web_SearchHandleDetail", param: sqlDbParameters, commandType: CommandType.StoredProcedure);
            }
            // The count is read from row 0 of the totals set before the page is checked, so the
            // procedure must return that row even when no detail rows match.
            SetItemCount(Convert.ToInt32(toreturn[1].Rows[0]["count"]));
            // Clearing first stops totals from an earlier query from surviving when this page is
            // empty.
            sumData.Clear();
            if (toreturn[0].Rows.Count > 0)
            {
                var idata = toreturn[1].Rows[0];
                sumData.Add("qty", idata["qty"]);
                sumData.Add("receiveqty", idata["receiveqty"]);
                sumData.Add("handoverqty", idata["handoverqty"]);
                sumData.Add("qualifiedqty", idata["qualifiedqty"]);
                sumData.Add("concessionqty", idata["concessionqty"]);
                sumData.Add("materialscrapqty", idata["materialscrapqty"]);
                sumData.Add("selfmadescrapqty", idata["selfmadescrapqty"]);
                sumData.Add("reportqty", idata["reportqty"]);
                sumData.Add("retainqty", idata["retainqty"]);
                // After the nine fixed totals, the whole totals table is also passed to the base
                // SumDataAdd, together with the user's IsUseDefineTextSum setting.
                SumDataAdd(sumData, toreturn[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return toreturn[0];
        }
        /// <summary>
        /// 汇总字段
        /// </summary>
        /// <param name="items"></param>
        /// <param name="sumData"></param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData means the last Query returned no rows, so no summary items are
            // added. The keys read here must match the nine keys that Query adds.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("receiveqty", sumData["receiveqty"]);
                items.Add("qualifiedqty", sumData["qualifiedqty"]);
                items.Add("concessionqty", sumData["concessionqty"]);
                items.Add("materialscrapqty", sumData["materialscrapqty"]);
                items.Add("selfmadescrapqty", sumData["selfmadescrapqty"]);
                items.Add("reportqty", sumData["reportqty"]);
                items.Add("retainqty", sumData["retainqty"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        /// <summary>
        /// 赋值查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(SelfMadeHandleDetaiParam argument)
        {
            queryParams = argument;
        }
    }
}
