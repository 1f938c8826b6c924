/*
 * Supplies the currency list rows for Ac_CurrencyManner by calling the Web_getCurrencyAll
 * procedure with user-code and name filters. SetQueryParams updates those filters between loads.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.AC_Currency.Action;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency
{
    [Serializable]
    public class Ac_CurrencyMannerPagerDataSourceProvder : MemoryDataProviderBase<Ac_CurrencyMannerPageParams>
    {
        public Ac_CurrencyMannerPagerDataSourceProvder(Ac_CurrencyMannerPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Null filters are sent as empty strings. Deleted is always sent as 1; queryParams.Deleted
        /// is not used here.
        /// </summary>
        protected override DataTable Query()
        {
            using (var cc = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@UserCode", queryParams.UserCode ?? string.Empty);
                param.Add("@FullName", queryParams.FullName ?? string.Empty);
                param.Add("@Deleted", 1);
                return CustomDapperExtensions.QueryDataTable(cc,"Web_getCurrencyAll",param, null, null, System.Data.CommandType.StoredProcedure,true);
            }
        }

        /// <summary>
        /// Clears every entry in Settings.CacheProvider, not only this list's, before copying the
        /// new filters into the stored parameters.
        /// </summary>
        public override void SetQueryParams(Ac_CurrencyMannerPageParams argument)
        {
            Settings.CacheProvider.ClearAll();
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
            this.queryParams.Deleted = argument.Deleted;
        }
    }
}
