/*
 * Workbench page whose initialization only runs the base Page initialization.
 */
using Galbenia.Web.Script;


namespace TelriDor.Web.CoreModules.UI.Workbench
{
    public class S1WorkbenchPage : Page
    {
      
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
