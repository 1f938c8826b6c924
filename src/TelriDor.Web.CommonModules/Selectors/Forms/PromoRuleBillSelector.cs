/*
 * Sets up the rule-bill selector page: after base initialization, a data provider built from the
 * page parameters is stored in Context under DataSource.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class PromoRuleBillSelector : ParamsPagerController<PromoRuleBillSelectorPageParam>
    {
        public override void Initialize()
        {
            //base必须首先加载
            base.Initialize();

            Context["DataSource"] = new PromoRuleBillSelectorDataProvider(pageParams);
        }
    }
}
