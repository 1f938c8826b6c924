/*
 * Base page for price-info screens. It resolves the price base-data application service once, when
 * the page is constructed, and forwards bill loading to it.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo;
using TelriDor.Web.Core.Operator.BasicConfig;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    public class PriceInfoPage<T, P> : IocResolveBasicConfigPage<T, P>
        where T : IPageLimit
        where P : PageBaseParams
    {
        public IPriceBaseDataAppSevice PriceBaseDataAppSevice { get; }

        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        public PriceInfoPage()
        {
            // Resolving here means every call on this page instance shares one service object.
            PriceBaseDataAppSevice = this.Resolve<IPriceBaseDataAppSevice>();
        }

        /// <summary>
        /// Returns whatever the service produces for the input, with no extra handling.
        /// </summary>
        public PriceBillDto LoadBill(LoadBillInput input)
        {
            return PriceBaseDataAppSevice.LoadBill(input);
        }
    }
}
