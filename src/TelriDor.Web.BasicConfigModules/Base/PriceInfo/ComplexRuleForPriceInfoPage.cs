/*
 * Generic base for basic-config price pages that resolves IComplexRuleForPriceAppSevice once in
 * its constructor. Its load, delete and validate calls pass the id straight to that service.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    public class ComplexRuleForPriceInfoPage<T, P> : Core.Operator.BasicConfig.IocResolveBasicConfigPage<T, P>
        where T : IPageLimit where P : Core.Pages.PageBaseParams
    {
        public IComplexRuleForPriceAppSevice ComplexRuleForPriceAppSevice { get; }

        /// <summary>
        /// Starts as BasicConfigModuleDependencyProvider.Default for every instance; because it is
        /// protected and not readonly, a subclass can replace it.
        /// </summary>
        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        public ComplexRuleForPriceInfoPage()
        {
            ComplexRuleForPriceAppSevice = Resolve<IComplexRuleForPriceAppSevice>();
        }

        public TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo.ComplexRuleForPriceBillDto LoadBill(int input)
        {
            return ComplexRuleForPriceAppSevice.LoadBill(input);
        }

        public int Delete(int input)
        {
            return ComplexRuleForPriceAppSevice.Delete(input);
        }

        public int Vaild(int input)
        {
            return ComplexRuleForPriceAppSevice.Vaild(input);
        }
    }
}
