/*
 * Two pages, SelfMadeCheckHzSearchGoods and SubCheckHzSearchGoods, each of which only runs the
 * base page's initialization and adds no behavior.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    public class SelfMadeCheckHzSearchGoods : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
    public class SubCheckHzSearchGoods : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
