/*
 * Serves the configuration page's list from memory. The data source is built on the session
 * connection string and the page parameters, and Query delegates to BigScreenConfigDataService
 * with the parameters' KeyID.
 */
using System;
using System.Data;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.BigScreen
{
    [Serializable]
    public class BigScreenConfigDataSource : Core.DataProviderQuery.MemoryDataProviderBase<BigScreenConfigPageParams>
 
{
    public BigScreenConfigDataSource(BigScreenConfigPageParams queryParams) :
        base(DbConnection.ConnectionUtils.GetSessionConnectionString,
            queryParams, false)
    {
    }



    /// <summary>
    /// Ignores its argument; Query reads the KeyID from queryParams instead.
    /// </summary>
    public override void SetQueryParams(BigScreenConfigPageParams argument)
    {

    }


    protected override DataTable Query()
    {
            // Each query creates a new service instance and therefore opens its own database
            // context.
            return new BigScreenConfigDataService().QueryConfig(this.queryParams.KeyID);
    }
}
}
