/*
 * Fetches the audit-process rows of one bill: SetQueryParams copies the bill id and bill type onto
 * the inherited queryParams, and Query passes those two values to the Web_QueryAuditProcess stored
 * procedure and returns its result table.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 审核进程查询
    /// </summary>
    [Serializable]
    public class BillAuditProcessDataProvider : MemoryDataProviderBase<BillAuditPageParam>
    {
        public BillAuditProcessDataProvider(BillAuditPageParam argument)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }
        protected override DataTable Query()
        {
            var factory = IocInstance.Resolve<IDbContextFactory>("");
            using (var dbContext = factory.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", this.queryParams.BillNumberId);
                parameters.Add("@BillType", this.queryParams.BillType);
                // The result table is built before the using block disposes the context.
                return dbContext.QueryDataTable("Web_QueryAuditProcess", parameters, commandType: CommandType.StoredProcedure);
            }
        }
        public override void SetQueryParams(BillAuditPageParam argument)
        {
            // Only these two fields are copied, and they are assigned onto the existing
            // queryParams object rather than replacing it.
            this.queryParams.BillType = argument.BillType;
            this.queryParams.BillNumberId = argument.BillNumberId;
        }
    }
}
