/*
 * Gives a pager data source whose constructor ignores its connection string and whose DoQuery
 * throws; the buy price page uses the sale provider with UseType 2 instead.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using static TelriDor.Web.Core.VersionInfo;

namespace TelriDor.Web.BasicConfigModules.Base.PriceStrategy.DataSources
{
    /// <summary>
    /// Any query through this provider throws.
    /// </summary>
    public class BuyPriceStrategyDataSourceProvider : DbPagerDataSource
    {
        /// <summary>
        /// The connection string argument is neither stored nor used.
        /// </summary>
        public BuyPriceStrategyDataSourceProvider(string connectionString)
        {
        }

        protected override DataTable DoQuery()
        {
            throw new NotSupportedException();
        }
    }
}
