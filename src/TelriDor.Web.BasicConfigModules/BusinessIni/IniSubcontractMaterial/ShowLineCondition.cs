/*
 * Page controller that runs the base initialization, then copies the caption from its typed page
 * parameters into the view context; the serializable parameter class also carries a select-all
 * flag.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial
{
    public class ShowLineCondition : ParamsPagerController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SinglePtypeCaption"] = base.pageParams.SinglePtypeCaption;
        }
    }

    [System.Serializable]
    public class ShowStockDetailConditionPageParam : PageBaseParams
    {
        public bool IsSelectAll { get; set; }
        public string SinglePtypeCaption { get; set; }
    }

}
