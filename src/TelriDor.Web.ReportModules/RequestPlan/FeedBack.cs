/*
 * A page type that only runs the base Page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.RequestPlan
{
    public class FeedBack : Page
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
