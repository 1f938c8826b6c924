/*
 * Declares an empty class with just a parameterless constructor; it holds no state, queries
 * nothing and derives from no provider base.
 */
using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    public class SelectSourceBillDetailsDataProvider 
    {
        public SelectSourceBillDetailsDataProvider( )
        {
        }
    }
}
