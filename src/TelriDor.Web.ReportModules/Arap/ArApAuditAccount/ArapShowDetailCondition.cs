/*
 * Page controller for the detail-condition dialog: after the base initialization, it copies
 * SingleBtypeCaption from the page parameters into the view context.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount
{
    public class ArapShowDetailCondition : ParamsPagerController<ArapShowDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["SingleBtypeCaption"] = base.pageParams.SingleBtypeCaption;
        }
    }
}
