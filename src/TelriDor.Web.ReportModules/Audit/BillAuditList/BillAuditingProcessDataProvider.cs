/*
 * Loads the detail of a single bill for the audit list. It calls the stored procedure
 * Web_GetBillAuditingBillDetail with the bill number id and bill type. The call goes through a
 * context created by a factory resolved from IocInstance, and the context is disposed once the
 * table is read.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Audit.AuditList;

namespace TelriDor.Web.ReportModules.Audit.BillAuditList
{
    [Serializable]
    public class BillAuditingProcessDataProvider : MemoryDataProviderBase<AuditListPageParam>
    {
        public BillAuditingProcessDataProvider(AuditListPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true) { }

        protected override DataTable Query()
        {
            var sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@BillNumberID", queryParams.BillNumberID);
            sqlDbParameters.Add("@BillType", queryParams.BillType.AsEmptyIfNull());

            DataTable data;
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                data = context.QueryDataTable("Web_GetBillAuditingBillDetail"
                    , sqlDbParameters
                    );
            }

            return data;
        }

        /// <summary>
        /// Only BillType and BillNumberID are copied into queryParams; every other field keeps its
        /// existing value.
        /// </summary>
        public override void SetQueryParams(AuditListPageParam argument)
        {
            queryParams.BillType = argument.BillType.AsEmptyIfNull();
            queryParams.BillNumberID = argument.BillNumberID;
        }
    }
}
