/*
 * Fetches bills for a selector by passing the page parameters to one stored procedure over the
 * session connection and returning its rows as a DataTable. SetQueryParams updates the existing
 * parameter object field by field before the next Query.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectBuyOrSaleBillDataProvider : MemoryDataProviderBase<SelectBuyOrSaleBillPageParam>
    {
        public SelectBuyOrSaleBillDataProvider(SelectBuyOrSaleBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            var db_param = new SqlDbParameters();
            // Today's date in yyyy-MM-dd from the server clock is the default for both ends of the
            // range, so a missing date gives a one-day range. Only null triggers the default, and
            // an empty string is passed through unchanged.
            string now = System.DateTime.Now.ToString("yyyy-MM-dd");
            db_param.Add("@OperatorId", queryParams.OperatorId)
                .Add("@SID", queryParams.SID)
                .Add("@PID", queryParams.PID)
                .Add("@DEALBID", queryParams.DealBID)
                .Add("@DID", queryParams.DID)
                .Add("@EID", queryParams.EID)
                .Add("@startdate", queryParams.StartDate != null ? queryParams.StartDate : now)
                .Add("@enddate", queryParams.EndDate != null ? queryParams.EndDate : now)
                .Add("@BillCode", queryParams.BillCode.AsEmptyIfNull())
                .Add("@flag", queryParams.Flag)
                .Add("@issharebill", queryParams.IsShareBill ? 1 : 0)
                .Add("@curbilltype", queryParams.BillType);
            DataTable dt = new DataTable();
            // The context is disposed as soon as the procedure returns, and the DataTable keeps
            // the rows after that.
            using (IDbContext db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QuerySelectBuyOrSale", db_param, commandType: CommandType.StoredProcedure);
            }

            return dt;
        }

        /// <summary>
        /// Copies eleven fields onto the existing object instead of replacing it. OperatorId is not
        /// among them, so it keeps the value given to the constructor.
        /// </summary>
        public override void SetQueryParams(SelectBuyOrSaleBillPageParam queryParams)
        {
            this.queryParams.SID = queryParams.SID;
            this.queryParams.PID = queryParams.PID;
            this.queryParams.DealBID = queryParams.DealBID;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.EID = queryParams.EID;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Flag = queryParams.Flag;
            this.queryParams.IsShareBill = queryParams.IsShareBill;
            this.queryParams.BillType = queryParams.BillType;
        }
    }
}
