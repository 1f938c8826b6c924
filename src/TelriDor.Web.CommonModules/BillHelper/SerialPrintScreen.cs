/*
 * Page that adds nothing to its base class's initialization beyond calling it.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.CommonModules.BillHelper
{
    public class SerialPrintScreen : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
