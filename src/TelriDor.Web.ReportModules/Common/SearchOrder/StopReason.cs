/*
 * A page class whose Initialize only runs the base initialization and adds nothing to the page
 * context.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Common.SearchOrder
{
    public class StopReason : Page
    {
        #region TelriDor.Web.ReportModules.Common.SearchOrder.StopReason 成员

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion
    }
}
