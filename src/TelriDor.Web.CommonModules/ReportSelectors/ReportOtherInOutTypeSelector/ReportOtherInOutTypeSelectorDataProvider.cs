/*
 * Loads other in/out bill business types in one call, with no paging arguments, for a
 * MemoryDataProviderBase built with the session connection string. Query turns BillType into a
 * stored-procedure flag, adds the current operator's EID and the filter, and returns the table
 * from Web_OtherBillBusiNessType.
 */
using System;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOtherInOutTypeSelector
{
    [Serializable]
    public class ReportOtherInOutTypeSelectorDataProvider : Core.DataProviderQuery.MemoryDataProviderBase<ReportOtherInOutTypeSelectorParams>
    {
        public ReportOtherInOutTypeSelectorDataProvider(ReportOtherInOutTypeSelectorParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Other-in bills send "INTYPE", other-out bills send "OUTTYPE", and any other BillType
            // sends an empty flag.
            if (queryParams.BillType == BillType.OTHERINBILLL_VCHTYPE)
            {
                parameters.Add("@Flag", "INTYPE");
            }
            else if (queryParams.BillType == BillType.OTHEROUTBILL_VCHTYPE)
            {
                parameters.Add("@Flag", "OUTTYPE");
            }
            else
            {
                parameters.Add("@Flag", "");
            }
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            using (var db = base.DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_OtherBillBusiNessType", parameters,
                          null, null, CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(ReportOtherInOutTypeSelectorParams queryParams)
        {
            // Replaces the whole parameter object instead of copying fields, so later queries use
            // every value of the incoming instance.
            this.queryParams = queryParams;
        }

    }
}
