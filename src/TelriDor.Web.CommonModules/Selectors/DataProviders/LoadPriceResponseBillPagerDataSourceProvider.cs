/*
 * Builds the price-response bill list for a report data source from the Web_LoadPriceResponseIndex
 * stored procedure. Query packs every held search field into parameters and runs the procedure
 * once, with no early exit, so an all-empty search still reaches the database. SetQueryParams
 * refreshes a subset of those fields between searches, and the fixed report hooks identify the
 * list to the base. The constructor passes false as the base's third argument, where both detail
 * providers pass true.
 */
using System;
using System.Data;

using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Repository;

using TelriDor.Web.CommonModules.PageParam.Selectors;


using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 报价单 - 数据请求器
    /// </summary>
    [Serializable]
    public class LoadPriceResponseBillPagerDataSourceProvider : ReportMemoryDataSource<LoadPriceResponseBillQueryParams>
    {
        public LoadPriceResponseBillPagerDataSourceProvider(LoadPriceResponseBillQueryParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams,false)
        {
        }

        protected override DataTable Query()
        {
         

            // A local that shadows the field; every value below is read from the field through
            // this.queryParams.
            var queryParams = new SqlDbParameters();
            
            // The operator always comes from the session, not from the parameter object.
            queryParams.Add("@OperatorId", SessionManager.EID);
            // BillType is never refreshed by SetQueryParams, so the source bill type stays what
            // the constructor's parameters carried.
            queryParams.Add("@SourceBillType", this.queryParams.BillType);
            // String filters go through AsEmptyIfNull, so the procedure gets empty strings instead
            // of nulls.
            queryParams.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            queryParams.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            // SID and CID are passed as they are, without the empty-string conversion used for the
            // text fields.
            queryParams.Add("@SID", this.queryParams.SID);
            queryParams.Add("@EID", this.queryParams.EID.AsEmptyIfNull());
            queryParams.Add("@DID", this.queryParams.DID.AsEmptyIfNull());
            queryParams.Add("@BID", this.queryParams.BID.AsEmptyIfNull());
            queryParams.Add("@DealBID",this.queryParams.DealBID.AsEmptyIfNull());
            queryParams.Add("@CID", this.queryParams.CID);
            queryParams.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            queryParams.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            queryParams.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            queryParams.Add("@CheckEID", this.queryParams.CheckEID.AsEmptyIfNull());
            queryParams.Add("@OrderState", this.queryParams.OrderState.AsEmptyIfNull());
            queryParams.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            // The effect and invalid date ranges are passed unconverted and are not updated by
            // SetQueryParams.
            queryParams.Add("@EffectStartDate", this.queryParams.EffectStartDate);
            queryParams.Add("@EffectEndDate", this.queryParams.EffectEndDate);
            queryParams.Add("@InvalidStartDate", this.queryParams.InvalidStartDate);
            queryParams.Add("@InvalidEndDate", this.queryParams.InvalidEndDate);
            queryParams.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());

            // Null and empty both become "", the same outcome AsEmptyIfNull gives the other text
            // fields.
            queryParams.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            DataTable indexDt = null;
            // The connection is disposed before returning; the filled DataTable is held in memory
            // and stays usable afterwards.
            using (var connection = this.DbContextFactory.Create())
            {
                indexDt = connection.QueryDataTable("Web_LoadPriceResponseIndex", queryParams);
                
            }
            return indexDt;
        }

        public override void SetQueryParams(LoadPriceResponseBillQueryParams queryParams)
        {
            // Only these search fields are refreshed. OrderState, PID and the effect and invalid
            // date ranges keep their earlier values.
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.SID = queryParams.SID;
            this.queryParams.EID = queryParams.EID;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.BID = queryParams.BID;
            this.queryParams.DealBID = queryParams.DealBID;
            this.queryParams.CID = queryParams.CID;
            this.queryParams.BillCode = queryParams.BillCode;
            // OrderBillType is copied, but Query sends BillType, so changing OrderBillType alone
            // does not change the procedure's source bill type.
            this.queryParams.OrderBillType = queryParams.OrderBillType;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.CheckEID = queryParams.CheckEID;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
          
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
        /// Returns 1, where both detail providers return 2.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
}
