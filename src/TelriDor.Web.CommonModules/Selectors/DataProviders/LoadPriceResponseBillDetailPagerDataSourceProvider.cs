/*
 * Loads the detail rows of one price-response bill into memory for a report data source through
 * the Web_LoadPriceResponseBill stored procedure. An unset bill number short-circuits to an empty
 * table with no database call. Otherwise the bill id, PID, session operator, source bill type, the
 * effect and invalid date ranges and the remarks go to the procedure. SetQueryParams updates only
 * the bill number and the two bill types, while the report hooks return fixed values.
 */
using System;
using System.Data;

using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Repository;

using TelriDor.Web.CommonModules.PageParam.Selectors;

using JalviTec.Standard;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 报价单详情 - 数据请求器
    /// </summary>
    [Serializable]
    public class LoadPriceResponseBillDetailPagerDataSourceProvider : ReportMemoryDataSource<LoadPriceResponseBillDetailQueryParams>
    {
        /// <summary>
        /// The third base argument is true, matching the ask-price detail provider and differing
        /// from the list provider's false.
        /// </summary>
        public LoadPriceResponseBillDetailPagerDataSourceProvider(LoadPriceResponseBillDetailQueryParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            var resultDt = new DataTable();
            // Returning a new empty table keeps the result non-null when nothing is selected.
            if (queryParams.BillNumberId.IsNullOrEmpty()) { return resultDt; }
            using (var connection = this.DbContextFactory.Create())
            {
                // This local shadows the field of the same name inside the using block;
                // this.queryParams still reaches the stored search values.
                var queryParams = new SqlDbParameters();
                queryParams.Add("@intBillNumberID", this.queryParams.BillNumberId);
                queryParams.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
                queryParams.Add("@chvOperatorID", SessionManager.EID);
                queryParams.Add("@sourceBillType", this.queryParams.BillType);
                queryParams.Add("@EffectStartDate", this.queryParams.EffectStartDate);
                queryParams.Add("@EffectEndDate", this.queryParams.EffectEndDate);
                queryParams.Add("@InvalidStartDate", this.queryParams.InvalidStartDate);
                queryParams.Add("@InvalidEndDate", this.queryParams.InvalidEndDate);
                queryParams.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());

                return connection.QueryDataTable("Web_LoadPriceResponseBill", queryParams);
            }
        }

        /// <summary>
        /// Fields not copied here, such as PID, remarks and the date ranges, stay as they were set
        /// earlier.
        /// </summary>
        public override void SetQueryParams(LoadPriceResponseBillDetailQueryParams queryParams)
        {
            this.queryParams.BillNumberId = queryParams.BillNumberId;
            this.queryParams.OrderBillType = queryParams.OrderBillType;
            this.queryParams.BillType = queryParams.BillType;
        }

        public override string reportName()
        {
            return "184";
        }
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns 2, while the bill list provider returns 1 for the same hook.
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }
}
