/*
 * Shows and saves the client-sale chart settings of the session's EID, and defaults the date range
 * when none is stored.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class ClientSaleChartConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var service = new ChartConfigService();
            var config = service.GetClientSaleConfig(SessionManager.EID) ?? new ClientSaleConfig();
            if (config.startdate == null)
            {
                // AddDays(1 - Day) steps back to the first of the current month; for example, on
                // the 17th it adds -16.
                config.startdate = DateTime.Now.AddDays(1 - DateTime.Now.Day).ToString("yyyy-MM-dd");
            }
            if (config.enddate == null)
            {
                config.enddate = DateTime.Now.ToString("yyyy-MM-dd");
            }
            Context["Entry"] = config;
            Context["Yaxis"] = service.GetClientSaleYaxisSource();
        }

        [WebMethod]
        public int SaveConfig(ClientSaleConfig config)
        {
            var service = new ChartConfigService();
            config.eid = SessionManager.EID;
            // Works as an upsert: it updates first and inserts only when the update reports zero
            // or fewer rows, returning the insert's result in that case.
            var result = service.UpdateClientSaleConfig(config);
            if (result <= 0)
            {
                result = service.InsertClientSaleConfig(config);
            }
            return result;
        }
    }
}
