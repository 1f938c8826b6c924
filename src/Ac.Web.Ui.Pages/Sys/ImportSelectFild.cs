/*
 * Field-selection page whose server side only runs base page initialization.
 */
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Sys
{
    public class ImportSelectFild : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
