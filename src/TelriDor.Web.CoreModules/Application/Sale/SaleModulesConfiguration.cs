/*
 * Sale bill configuration, marked as a transient dependency, that keeps the IoC manager its
 * constructor receives.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Application.Sale
{
    public class SaleModulesConfiguration: BillAppModulesConfiguration, ITransientDependency
    {
        private IIocManager Ioc { get; set; }
        public SaleModulesConfiguration(IIocManager iocManager)
        {
            Ioc = iocManager;
        }
    }
}
