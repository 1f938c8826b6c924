/*
 * Loads voucher account lines into an in-memory data provider. It runs the GP_VIEWACCOUNTEX stored
 * procedure with the bill number, bill type and IsFrom flag from its parameter object, and adds
 * j_total and d_total to the summary columns.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.UI.Credence
{
    [Serializable]
    public class AccountDataSource:MemoryDataProviderBase<AccountCredenceSelfMadeParam>
    {
        public AccountDataSource(AccountCredenceSelfMadeParam pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
            queryParams = pageParams;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            base.AddSummaryItems(items);
            items.Add("j_total");
            items.Add("d_total");
        }

        protected override DataTable Query()
        {
            // A new DB context is made for each query and disposed when the using block ends,
            // after the DataTable has been filled.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumber", queryParams.BillNumberId);
                param.Add("@billType", queryParams.BillType);
                param.Add("@isfrom", queryParams.IsFrom);
                return context.QueryDataTable("GP_VIEWACCOUNTEX", param
                               , commandType: CommandType.StoredProcedure);
            }
        }


        public override void SetQueryParams(AccountCredenceSelfMadeParam argument)
        {
            // Replaces the whole parameter object, so the next Query uses every value of the new
            // argument.
            queryParams = argument;
        }
    }
}
