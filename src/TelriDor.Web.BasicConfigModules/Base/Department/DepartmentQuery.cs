/*
 * Login-required page controller for department queries, whose Initialize adds nothing to the base
 * setup.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    [NeedLogin]
    public class DepartmentQuery : PageController
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
