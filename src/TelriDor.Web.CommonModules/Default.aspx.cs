/*
 * Page with no behavior beyond its base initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules
{
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
