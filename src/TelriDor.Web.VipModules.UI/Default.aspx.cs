/*
 * Page that adds nothing beyond the base page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.VipModules.UI
{
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
