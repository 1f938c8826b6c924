/*
 * Searches other-bill details for a selector through a stored procedure. For non-admin sessions it
 * hides the money column when price viewing is limited. Query fills in defaults for the dates and
 * the empty id lists, skips the database when billtype is 0, and then masks totalmoney according
 * to the source bill type. SetQueryParams swaps in the caller's whole parameter object.
 */
using System;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Data.SqlClient;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class OtherBillDetailsDataProvider : MemoryDataProviderBase<SelectOtherBillDetailsPageParam>
    {
        public OtherBillDetailsDataProvider(SelectOtherBillDetailsPageParam queryParams) :
            base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            // Today's date in year-month-day form, used when a start or end date is null. An empty
            // string is not null, so it is passed through unchanged.
            var nowDate = DateTime.Now.ToString("yyyy-MM-dd");
            parameters.Add("@intOperatorID", queryParams.OperatorId);
            parameters.Add("@BillState", queryParams.billState);
            parameters.Add("@intBillType", queryParams.SourceBillType);
            parameters.Add("@dateStartDate", queryParams.StartDate != null ? queryParams.StartDate : nowDate);
            parameters.Add("@dateEndDate", queryParams.EndDate != null ? queryParams.EndDate : nowDate);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@DealBIDs", queryParams.DealBIDs.IsNullOrEmpty() ? "" : queryParams.DealBIDs);
            parameters.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@CID", queryParams.Cid);
            parameters.Add("@chvBillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@CheckEID", queryParams.CheckEIDs.IsNullOrEmpty() ? "" : queryParams.CheckEIDs.AsEmptyIfNull());
            

            // With billtype 0 the method returns null before any query runs, even though the
            // parameters are already built.
            DataTable dt = null;
            if(queryParams.billtype == 0)
                return dt;
            using (var context = DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Web_SearchOtherBillDetails", parameters, commandType: CommandType.StoredProcedure);
            }
            // The masking test depends only on SourceBillType and the two limit settings, not on
            // the row, so either every row's totalmoney becomes "****" or none does. For example,
            // SourceBillType 11 with LIMIT_CHECKSALEPRICE false masks all rows.
            if (!SessionManager.IsAdmin)
            {
                var costPriceBillTypes = new List<int>() { 301, 34, 6, 204, 185, 21, 201, 17, 202, 705, 16, 57 ,1601 ,1602,7051,7052};
                var salePriceBillTypes = new List<int>() { 300, 11, 45, 305, 215, 184 };
                foreach (DataRow item in dt.Rows)
                {
                    if ((!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE && salePriceBillTypes.Contains(queryParams.SourceBillType))
                       || (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE && costPriceBillTypes.Contains(queryParams.SourceBillType)))
                        item["totalmoney"] = "****";
                }
            }
            return dt;
        }
        /// <summary>
        /// Unlike the other providers here, this replaces the parameter object instead of copying
        /// chosen fields, so every field, SID and DealBIDs included, comes from the caller.
        /// </summary>
        public override void SetQueryParams(SelectOtherBillDetailsPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
    }
}
