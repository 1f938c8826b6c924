/*
 * Declares the line page controller, which only runs its base initialization.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApPTypeList
{
    public class PTypeLine : ParamsPagerController<PTypeLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
