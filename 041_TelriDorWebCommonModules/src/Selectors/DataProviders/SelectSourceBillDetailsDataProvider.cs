using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.WarehouseModules.Bills;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.WarehouseModules.Enums;
using JalviTec.ORM;
using Galbenia.Web.Script;
using JalviTec.Standard.Integration.Sql;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// This class has no members and no base class, so it runs no query.
    /// </summary>
    public class SelectSourceBillDetailsDataProvider 
    {
        public SelectSourceBillDetailsDataProvider( )
        {
        }
    }
}
