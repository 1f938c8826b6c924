/*
 * Serves paged rows and totals for the detail report from the Gp_VirtualStockStatusDetail stored
 * procedure. The page parameters are copied into queryParams by SetQueryParams, and Query reads
 * them to build the procedure call. Query returns the first result set as the page rows. It reads
 * the total row count from an output parameter and stores the totals row, plus any custom column
 * totals, in sumData. DoSum hands that shared sumData back, and AddSummaryItems turns it into grid
 * summary items. So totals only appear after Query has run at least once.
 */
namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Details
{
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.Core.Pages;
    using System;
    using System.Data;
    using DbType = System.Data.DbType;
    using System.Linq;

    [Serializable]
    public class VirtualStockStatusDetailDataProvider : ReportSpDataSource<VirtualStockStatusDetailPageParam>
    {
        public VirtualStockStatusDetailDataProvider(VirtualStockStatusDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            this.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Every filter the procedure needs is copied here, including OrderBy. EID is not copied,
        /// because Query takes the operator from the session.
        /// </summary>
        public override void SetQueryParams(VirtualStockStatusDetailPageParam argument)
        {
            this.queryParams.PID = argument.PID;
            this.queryParams.KID = argument.KID;
            this.queryParams.SortField = argument.SortField;
            this.queryParams.EntryCode = argument.EntryCode;
            this.queryParams.Standard = argument.Standard;
            this.queryParams.Type = argument.Type;
            this.queryParams.ProducingArea = argument.ProducingArea;
            this.queryParams.BillType = argument.BillType;
            this.queryParams.SID = argument.SID;
            this.queryParams.OrderBy = argument.OrderBy;
            this.queryParams.SelectType = argument.SelectType;
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.isEtypeRightEnable = argument.isEtypeRightEnable;
            this.queryParams.ShowStockStop = argument.ShowStockStop;
            this.queryParams.PCID = argument.PCID;
        }

        /// <summary>
        /// Expects at least two result sets. resultList[1] is indexed without a length check, while
        /// a third set is optional.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            // A missing item ID is replaced with a fixed default before it is sent as @Pid.
            if (string.IsNullOrEmpty(this.queryParams.PID))
            {
                // The default is written back into queryParams, so every later query on this
                // instance also sends it.
                this.queryParams.PID = "00000";
            }
            decimal pageno = 1M;
            if (count != 0)
            {
                // Same one-based page number as the line provider. Example: first = 0, count = 50
                // gives page 1.
                pageno = Math.Ceiling(Convert.ToDecimal((decimal)first + 1) / ((decimal)count));
            }
            SqlDbParameters parameters = new SqlDbParameters();
            // The operator ID comes from the session, not from the page parameters.
            parameters.Add("@OperatorID", SessionManager.EID);
            // No null conversion is needed here, because an empty PID was replaced above.
            parameters.Add("@Pid", this.queryParams.PID);
            parameters.Add("@KID", this.queryParams.KID.AsEmptyIfNull());
            parameters.Add("@EntryCode", this.queryParams.EntryCode.AsEmptyIfNull());
            parameters.Add("@Standard", this.queryParams.Standard.AsEmptyIfNull());
            parameters.Add("@Type", this.queryParams.Type.AsEmptyIfNull());
            parameters.Add("@Area", this.queryParams.ProducingArea.AsEmptyIfNull());
            parameters.Add("@BillType", this.queryParams.BillType.AsEmptyIfNull());
            parameters.Add("@SID", this.queryParams.SID.AsEmptyIfNull());
            parameters.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@SelectType", this.queryParams.SelectType.AsEmptyIfNull());
            parameters.Add("@startdate", this.queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@enddate", this.queryParams.EndDate.AsEmptyIfNull());
            // Unlike the string filters, isEtypeRightEnable and PCID are sent as they are, not
            // turned into empty strings when null.
            parameters.Add("@isEtypeRightEnable", this.queryParams.isEtypeRightEnable);
            parameters.Add("@showstockstop", this.queryParams.ShowStockStop.AsEmptyIfNull());
            parameters.Add("@PCID", this.queryParams.PCID);
            // @OrderBy is added a second time here, with the same value as above.
            parameters.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@PageNo", pageno);
            // With count 0 the procedure gets PageSize 0 and page 1.
            parameters.Add("@PageSize", count);
            // Starts at 0 and is overwritten by the procedure.
            parameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
            DataTable[] resultList = null;
            // The context is disposed after the call, but the returned tables stay readable
            // afterwards.
            using (IDbContext context = base.DbContextFactory.Create())
            {
                resultList = context.ExecuteProcedureEx("Gp_VirtualStockStatusDetail", parameters, null, null, CommandType.StoredProcedure, true);
            }
            // The total row count for paging comes from the output parameter, which is readable
            // only after the procedure has run.
            this.SetItemCount(parameters.Get<int>("@StockColumnCount"));
            // With no totals row, sumData keeps the values from the previous query.
            if (resultList[1].Rows.Count > 0)
            {
                // Clearing first stops keys from an earlier query, including custom totals from a
                // third result set, from carrying over.
                this.sumData.Clear();
                this.sumData.Add("sum_rqty", resultList[1].Rows[0]["sum_rqty"]);
                this.sumData.Add("sum_cqty", resultList[1].Rows[0]["sum_cqty"]);
                this.sumData.Add("sum_orderqty", resultList[1].Rows[0]["sum_orderqty"]);
                this.sumData.Add("sum_cgxsqty", resultList[1].Rows[0]["sum_cgxsqty"]);
                this.sumData.Add("sum_taxtotal", resultList[1].Rows[0]["sum_taxtotal"]);
                // A third result set, when present, holds extra custom column totals that are
                // merged into sumData.
                if (resultList.Count<DataTable>() > 2)
                {
                    // Custom totals are merged only when the main totals row exists, because this
                    // check sits inside the row-count branch.
                    base.SumDataAdd(this.sumData, resultList[2], true, true, UserConfigSetting.IsUseDefineTextSum);
                }
            }
            return resultList[0];
        }

        /// <summary>
        /// These keys must match the sum_ names set in Query; the base class then adds the custom
        /// column totals.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Both the fixed totals and the base class custom totals are skipped when sumData is
            // empty, because the base call is inside this check.
            if (sumData.Count > 0)
            {
                items.Add("rqty", sumData["sum_rqty"]);
                items.Add("cqty", sumData["sum_cqty"]);
                items.Add("orderqty", sumData["sum_orderqty"]);
                items.Add("cgxsqty", sumData["sum_cgxsqty"]);
                items.Add("taxtotal", sumData["sum_taxtotal"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Uses the intRowCount entry of rowCount, or 0 when that key is missing.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        public override string reportName()
        {
            // Returns a fixed report name for this report.
            return "虚拟库存状况明细表";
        }
    }

    [Serializable]
    public class VirtualStockStatusDetailPageParam : PageBaseParams
    {
        public string PID { get; set; }

        public string KID { get; set; }

        public string SortField { get; set; }

        public string EntryCode { get; set; }

        public string Standard { get; set; }

        public string Type { get; set; }

        public string ProducingArea { get; set; }

        public string BillType { get; set; }

        public string SID { get; set; }

        public string SelectType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// Not copied by SetQueryParams, so a value set here never reaches the procedure.
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// Sent to the procedure as is, so null is not turned into an empty string, unlike most
        /// filters.
        /// </summary>
        public string isEtypeRightEnable { get; set; }

        public string ShowStockStop { get; set; }

        public string PCID { get; set; }
    }
}
