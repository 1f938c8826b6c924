/*
 * A page that, on initialize, puts UserConfigSetting.MothFirstDay and NowDate into the context as
 * startdate and enddate, along with the IsForeignCurrency flag.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SreachOrderNotComplete
{
    public class SreachOrderNotComplete : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            BindData();

        }
        private void BindData()
        {
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
            
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;       

        }

    }
}
