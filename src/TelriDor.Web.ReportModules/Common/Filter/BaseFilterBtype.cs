/*
 * Page whose initialization only runs the base Page setup.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class BaseFilterBtype : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
