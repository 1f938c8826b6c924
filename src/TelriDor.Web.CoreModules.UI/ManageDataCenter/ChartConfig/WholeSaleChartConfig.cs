/*
 * Shows and saves the wholesale chart settings of the session's EID. Unlike the other chart pages,
 * it builds the y-axis choices from the loaded or default config.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class WholeSaleChartConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var service = new ChartConfigService();
            var config = service.GetWholeSaleConfig(SessionManager.EID) ?? new WholeSaleConfig();

            Context["Entry"] = config;
            Context["Yaxis"] = service.GetWholeSaleYaxisSource(config);
            Context["TotalType"] = service.GetTotalTypeList();
        }

        [WebMethod]
        public int SaveConfig(WholeSaleConfig config)
        {
            var service = new ChartConfigService();
            config.eid = SessionManager.EID;
            // Same upsert as the other chart pages: an update result of zero or less falls through
            // to an insert.
            var result = service.UpdateWholeSaleConfig(config);
            if (result <= 0)
            {
                result = service.InsertWholeSaleConfig(config);
            }
            return result;
        }
    }
}
