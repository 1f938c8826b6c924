/*
 * Fills an in-memory grid for account vouchers from the GP_VIEWACCOUNTEX stored procedure, using
 * the session connection and values taken from an AccountCredenceParam.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.UI.Credence.PageParam;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Credence.DataProviders
{
    [Serializable]
    public class AccountCredenceProvider : MemoryDataProviderBase<AccountCredenceParam>
    {
        public AccountCredenceProvider(AccountCredenceParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }
        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@OperatorId",queryParams.BillNumberId);
            param.Add("@StartDate",queryParams.BillType);
            // The context is created after the parameters are built and is disposed once the table
            // has been returned.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.QueryDataTable("GP_VIEWACCOUNTEX", param, commandType: CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(AccountCredenceParam argument)
        {
            // Copies only six fields into the existing parameter object; OperatorId, BillCode,
            // BillDate, the name fields, Comment and PrintCount keep their earlier values.
            queryParams.AFullName = argument.AFullName;
            queryParams.AID = argument.AID;
            queryParams.BillNumberId = argument.BillNumberId;
            queryParams.BillType = argument.BillType;
            queryParams.D_Total = argument.D_Total;
            queryParams.J_Total = argument.J_Total;
        }
    }
}
