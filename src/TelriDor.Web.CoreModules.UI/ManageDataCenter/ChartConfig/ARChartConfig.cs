/*
 * Loads the current session EID's AR chart settings into Context["Entry"], using a new ARConfig
 * when the service returns null. SaveConfig stores edits with an update-then-insert upsert.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class ARChartConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var service = new ChartConfigService();
            Context["Entry"] = service.GetARConfig(SessionManager.EID) ?? new ARConfig();
        }

         
        [Galbenia.Web.Ajax.WebMethod]
        public int SaveConfig(ARConfig config)
        {
            var service = new ChartConfigService();
            // The eid always comes from the session, replacing any eid sent by the client. An
            // update result of zero or less falls through to an insert.
            config.eid = SessionManager.EID;
            int i = service.UpdateARConfig(config);
            if (i <= 0)
            {
                i = service.InsertARConfig(config);
            }
            return i;
        }
    }
}
