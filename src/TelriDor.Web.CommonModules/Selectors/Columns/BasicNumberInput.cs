/*
 * Page controller that, after base initialization, stores a BasicNumberInputDataProvider built
 * from the current page parameters in the view context under "list".
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class BasicNumberInput : ParamsPagerController<BasicNumberInputPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["list"] = new BasicNumberInputDataProvider(this.pageParams);
        }
    }
}
