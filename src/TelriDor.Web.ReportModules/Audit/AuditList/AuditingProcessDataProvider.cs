/*
 * Loads the audit-process detail rows for one bill into memory by calling the
 * Web_GetAuditingBillDetail stored procedure with the bill ID and bill type held in queryParams.
 * SetQueryParams replaces those two values before a later query.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Audit.AuditList
{
    /// <summary>
    /// 审核单据流程数据源
    /// </summary>
    [Serializable]
    public class AuditingProcessDataProvider : MemoryDataProviderBase<AuditListPageParam>
    {
        public AuditingProcessDataProvider(AuditListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        { }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberID", queryParams.BillNumberID);
            // A null bill type is sent as an empty string so the procedure never gets a null here.
            // SetQueryParams normalizes the stored value the same way.
            parameters.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = db.QueryDataTable("Web_GetAuditingBillDetail", parameters, commandType: System.Data.CommandType.StoredProcedure);
                return dt;
            }
        }

        public override void SetQueryParams(AuditListPageParam argument)
        {
            queryParams.BillType = argument.BillType.AsEmptyIfNull();
            queryParams.BillNumberID = argument.BillNumberID;
        }
    }

}
