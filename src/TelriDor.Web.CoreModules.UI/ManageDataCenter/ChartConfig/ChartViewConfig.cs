/*
 * Shows and saves the current EID's list of statistics views through ChartConfigService.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class ChartViewConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var service = new ChartConfigService();
            Context["datas"] = service.GetStatViewConfig(SessionManager.EID);
        }

        [WebMethod]
        public int SaveConfig(List<StatViewConfig> configlist)
        {
            if (configlist == null)
            {
                return 0;
            }
            var service = new ChartConfigService();
            var eid = SessionManager.EID;
            service.DeleteUserStatViewConfig(eid);
            // Replaces rather than merges. All stored views for the EID are deleted first, then
            // each item is inserted with statindex set to its position, so list order becomes
            // display order. An empty list leaves nothing stored and still returns 1.
            for (int i = 0; i < configlist.Count; i++)
            {
                var config = configlist[i];
                config.statindex = i;
                service.InsertStatViewConfig(config);
            }
            return 1;
        }
    }
}
