/*
 * Loads the current session EID's CashBank chart settings into Context["Entry"], using a new
 * CashBankConfig when the service returns null. SaveConfig stores edits with an update-then-insert
 * upsert.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class CashBankChartConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var service = new ChartConfigService();
            CashBankConfig entry = service.GetCashBankConfig(SessionManager.EID) ?? new CashBankConfig(); ;
            Context["Entry"] = entry;
        }


        [Galbenia.Web.Ajax.WebMethod]
        public int SaveConfig(CashBankConfig config)
        {
            var service = new ChartConfigService();
            // The eid always comes from the session, replacing any eid sent by the client. An
            // update result of zero or less falls through to an insert, whose result is returned.
            config.eid = SessionManager.EID;
            int i = service.UpdateCashBankConfig(config);
            if (i <= 0)
            {
                i = service.InsertCashBankConfig(config);
            }
            return i;
        }
    }
}
