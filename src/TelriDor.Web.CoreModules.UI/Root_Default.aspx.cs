/*
 * Page with no behavior beyond the base Page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI
{
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize(); 
        }
    }
}
