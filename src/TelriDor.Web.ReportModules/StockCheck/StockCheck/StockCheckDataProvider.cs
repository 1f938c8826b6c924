/*
 * Runs the stored procedure Gp_GetStockCheck and returns its rows as a DataTable for a stock-check
 * report. SetQueryParams copies filters from an argument into the shared queryParams. Query reads
 * those filters to build the procedure's parameters, so the filters set there shape the next
 * query.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.StockCheck.StockCheck
{
    /// <summary>
    /// Detail stock-check provider backed by the stored procedure Gp_GetStockCheck.
    /// </summary>
    [Serializable]
    public class StockCheckDataProvider : MemoryDataProviderBase<StockCheckPageParam>
    {
        public StockCheckDataProvider(StockCheckPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            
        }

        protected override DataTable Query()
        {
            DataTable dataTable;

            SqlDbParameters dbParameters = new SqlDbParameters();
            // The operator id comes from the session's EID, not from queryParams.OperatorId.
            dbParameters.Add("@OperatorId", SessionManager.EID);
            dbParameters.Add("@StartDate", queryParams.StartDate);
            dbParameters.Add("@EndDate", queryParams.EndDate);
            // ScID defaults to 0, Type to 1 and ifserialcheck to 0. StartDate and EndDate are
            // passed without an empty-string fallback.
            dbParameters.Add("@ScID", queryParams.ScID ?? 0);
            dbParameters.Add("@Pid", queryParams.PID.AsEmptyIfNull());
            dbParameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            dbParameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            dbParameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            dbParameters.Add("@Type", queryParams.Type ?? 1);
            dbParameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            dbParameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            dbParameters.Add("@Sid", queryParams.Sid.AsEmptyIfNull());
            dbParameters.Add("@Kid", queryParams.Kid.AsEmptyIfNull());
            // ifwx also defaults to 0 when null.
            dbParameters.Add("@ifwx", queryParams.ifwx ?? 0);
            dbParameters.Add("@ifserialcheck", queryParams.ifserialcheck ?? 0);


            // The using block disposes the context even if the procedure throws. The filled
            // DataTable is still returned after the context is disposed.
            using (IDbContext context = base.DbContextFactory.Create())
            {
                dataTable = context.QueryDataTable("Gp_GetStockCheck", dbParameters);
            }
            return dataTable;
        }

        /// <summary>
        /// Copies the query filters, including PCID, BrandID, StockTypeID and Sid, from the argument.
        /// </summary>
        public override void SetQueryParams(StockCheckPageParam argument)
        {
            // OperatorId and BillType are copied here, but Query never sends them to the
            // procedure.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.ScID = argument.ScID;
            queryParams.Kid = argument.Kid;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.BillType = argument.BillType;
            queryParams.PID = argument.PID;
            queryParams.Type = argument.Type;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;  
            queryParams.ifwx = argument.ifwx;
            queryParams.ifserialcheck = argument.ifserialcheck;
            // Each field is overwritten even when the argument's value is null, so a null clears
            // any earlier filter. Query then sends the default, such as an empty string, 0 or 1.
            queryParams.PCID = argument.PCID;
            queryParams.BrandID = argument.BrandID;
            queryParams.StockTypeID = argument.StockTypeID;
            queryParams.Sid = argument.Sid;
            queryParams.EndDate = argument.EndDate;
        }

    }
}
