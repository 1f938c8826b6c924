/*
 * Data provider built on MemoryDataProviderBase with the session connection string. SetQueryParams
 * only stores the argument, and Query runs the Comm_StockChangeRep procedure with an empty
 * parameter set, so the returned table does not depend on the page parameters; the context is
 * disposed once the table is read.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeConfig
{

    [Serializable]
    public class StockDistributeConfigDataprovider : MemoryDataProviderBase<StockDistributeConfigPageParam>
    {

        public StockDistributeConfigDataprovider(StockDistributeConfigPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {



        }
        public override void SetQueryParams(StockDistributeConfigPageParam argument)
        {
            queryParams = argument;
        }
        protected override DataTable Query()
        {
            SqlDbParameters spp = new SqlDbParameters();
            DataTable dt = null;
            using (var context = DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Comm_StockChangeRep", spp);
            }
            return dt;
        }


    }
}
