/*
 * Page with no behaviour of its own: Initialize defers entirely to the base Page, which supplies
 * everything this class does.
 */
using Galbenia.Web.Script;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Config;
using TelriDor.Web.ReportModules.StockCheck.StockCheck;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    public class StockCheckSearchGoods : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
