/*
 * A page with no setup beyond what the Page base class does.
 */
using Galbenia.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class EditAllDiscountValue : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
