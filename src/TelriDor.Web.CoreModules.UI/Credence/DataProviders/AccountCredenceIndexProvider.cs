/*
 * A data provider over AccountCredenceIndexParam, built on the in-memory provider base. Its Query
 * supplies no table of its own, and SetQueryParams leaves the constructor's parameters unchanged.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.UI.Credence.PageParam;

namespace TelriDor.Web.CoreModules.UI.Credence.DataProviders
{
    [Serializable]
    public class AccountCredenceIndexProvider : MemoryDataProviderBase<AccountCredenceIndexParam>
    {
        public AccountCredenceIndexProvider(AccountCredenceIndexParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }
        protected override DataTable Query()
        {
            return null;
        }

        public override void SetQueryParams(AccountCredenceIndexParam argument)
        {
        }
    }
}
