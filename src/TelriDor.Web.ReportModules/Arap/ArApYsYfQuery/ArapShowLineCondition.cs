/*
 * Page controller that, after base initialization, passes the caption held in its serializable
 * page parameters to the view context under the key SingleBtypeCaption.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery
{
    public class ArapShowLineCondition : ParamsPagerController<ArapShowLineConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["SingleBtypeCaption"] = pageParams.SingleBtypeCaption;
        }

    }

    [Serializable]
    public class ArapShowLineConditionPageParam : PageBaseParams
    {
        public bool IsSelectAll { get; set; }
        public string SingleBtypeCaption { get; set; }
    }
}
