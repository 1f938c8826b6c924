/*
 * After base initialization, the context receives the page parameters' IfMultLimit value and a
 * BaseCargoSelectorDataProvider built from those parameters.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BaseCargoSelector : ParamsPagerController<BaseCargoSelectorPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["IfMultLimit"] = this.pageParams.IfMultLimit;
            // Unlike the bank selectors, this provider is stored under Cargos, not
            // PagerDataSource.
            this.Context["Cargos"] = new BaseCargoSelectorDataProvider(this.pageParams);
        }
    }
}
