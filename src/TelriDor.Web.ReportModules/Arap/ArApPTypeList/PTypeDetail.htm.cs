/*
 * Declares the detail page controller, which adds nothing to its base initialization.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApPTypeList
{
    public class PTypeDetail : ParamsPagerController<PTypeDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();          
        }
    }
}
