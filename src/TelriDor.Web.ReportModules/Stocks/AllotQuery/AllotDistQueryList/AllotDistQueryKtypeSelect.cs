/*
 * Script page that adds no behaviour of its own; Initialize only runs the base
 * Galbenia.Web.Script.Page setup, so everything comes from that class.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Data = System.Data;
using Config = TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using Galbenia.Web;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryList
{
    public class AllotDistQueryKtypeSelect : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

}
