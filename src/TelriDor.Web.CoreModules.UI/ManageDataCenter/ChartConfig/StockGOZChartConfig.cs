/*
 * Shows and saves the stock chart settings of the session's EID, using the StockGOZConfig defaults
 * when none is stored.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class StockGOZChartConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var service = new ChartConfigService();
            var config = service.GetStockGOZConfig(SessionManager.EID) ?? new StockGOZConfig();

            Context["Entry"] = config;
            Context["Yaxis"] = service.GetStockGOZYaxisSource();
        }

        [WebMethod]
        public int SaveConfig(StockGOZConfig config)
        {
            var service = new ChartConfigService();
            config.eid = SessionManager.EID;
            // Updates first. Only a result of zero or less leads to an insert, whose result is
            // then returned.
            var result = service.UpdateStockGOZConfig(config);
            if (result <= 0)
            {
                result = service.InsertStockGOZConfig(config);
            }
            return result;
        }
    }
}
