/*
 * Loads the detail rows of one ask-price bill into memory for a report data source by calling the
 * Web_LoadAskPriceBill stored procedure. Query returns an empty table without opening a connection
 * when no bill number is set. Otherwise it sends the bill id, PID, session operator, source bill
 * type, the effect and invalid date ranges and the remarks. SetQueryParams refreshes only the bill
 * number and the two bill types. The report name, report type and type number are fixed values
 * handed to the base.
 */
using System;
using System.Data;

using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;


using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 询价单详情 - 数据请求器
    /// </summary>
    [Serializable]
    public class LoadAskPriceBillDetailPagerDataSourceProvider : ReportMemoryDataSource<LoadAskPriceBillDetailQueryParams>
    {
        /// <summary>
        /// Hands the base the session connection-string source, the parameters and true; the list
        /// provider below passes false in the same place.
        /// </summary>
        public LoadAskPriceBillDetailPagerDataSourceProvider(LoadAskPriceBillDetailQueryParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            var resultDt = new DataTable();
            // An empty DataTable rather than null is returned when no bill is chosen, so callers
            // always get a table object.
            if (queryParams.BillNumberId.IsNullOrEmpty()) { return resultDt; }
            using (var connection = this.DbContextFactory.Create())
            {
                // From here on this local hides the field, so field values must be read through
                // this.queryParams.
                var queryParams = new SqlDbParameters();
                queryParams.Add("@intBillNumberID", this.queryParams.BillNumberId);
                queryParams.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
                queryParams.Add("@chvOperatorID", SessionManager.EID);
                queryParams.Add("@sourceBillType", this.queryParams.BillType);
                queryParams.Add("@EffectStartDate", this.queryParams.EffectStartDate);
                queryParams.Add("@EffectEndDate", this.queryParams.EffectEndDate);
                queryParams.Add("@InvalidStartDate", this.queryParams.InvalidStartDate);
                queryParams.Add("@InvalidEndDate", this.queryParams.InvalidEndDate);
                queryParams.Add("@remarks", this.queryParams.Remarks.AsEmptyIfNull());

                return connection.QueryDataTable("Web_LoadAskPriceBill", queryParams);
            }
        }

        /// <summary>
        /// PID, remarks and the date ranges are not copied and keep whatever the held parameters
        /// already had.
        /// </summary>
        public override void SetQueryParams(LoadAskPriceBillDetailQueryParams queryParams)
        {
            this.queryParams.BillNumberId = queryParams.BillNumberId;
            this.queryParams.OrderBillType = queryParams.OrderBillType;
            this.queryParams.BillType = queryParams.BillType;
        }

        public override string reportName()
        {
            return "185";
        }
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns 2, the same value as the price-response detail provider, while the list provider
        /// returns 1.
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }
}
