/*
 * Login-only page with no data of its own. Initialize just runs the base initialization.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.PageActions;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    [NeedLogin]
    public class BTypeCreditSelect: Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
