/*
 * Page for the save-as scheme view; its Initialize adds nothing beyond the base page.
 */
using Galbenia.Web.Script;


namespace TelriDor.Web.CommonModules.Scheme
{
    public class SaveAsScheme : Page
    {

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
