/*
 * A login-protected page controller that does nothing beyond the base initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    [NeedLogin]
    public class PtypeBrandLineCondition : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
