using Galbenia.Core.Data;
using Galbenia.Web.Script;
using TelriDor.Report.Core.Data.Grid;
using TelriDor.Web.Base.Commands;
using TelriDor.Web.CommonModules.CommonPageHead;
using TelriDor.Web.FrameWorks.AddNew;
using TelriDor.Web.FrameWorks.GraspReport;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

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
