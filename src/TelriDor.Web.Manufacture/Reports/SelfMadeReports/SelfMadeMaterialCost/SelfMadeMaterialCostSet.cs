using Galbenia.Web.Script;
using Newtonsoft.Json.Linq;
using System.Web;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialCost
{
    /// <summary>
    /// Derives from the Galbenia script page, so its setup goes through Initialize overrides.
    /// </summary>
    public class SelfMadeMaterialCostSet : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Only runs the base page setup, so this settings page adds no controls, commands or data
        /// of its own.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }        
    }
}
