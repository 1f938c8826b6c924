/*
 * A page with no logic of its own; Initialize only runs the base page setup.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Common.AcItemLevel
{
    public class AcItemLevel : Page
    {
        public override void Initialize()
        {
            base.Initialize();           
        }
    }
}
