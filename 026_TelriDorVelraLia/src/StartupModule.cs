using Castle.MicroKernel.Registration;
using TelriDor.Runtime.Session;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Manufacture;
using TelriDor.Web.ReportModules;

namespace TelriDor.VelraLia
{
    /// <summary>
    /// The program's module: the ERP modules whose services the invokers and pages call (the report
    /// module brings the core modules under it; the core and the caches as the ERP program names
    /// them), and the session, registered as the ERP program's StartupModule registers it.
    /// </summary>
    [DependsOn(typeof(ReportModule),
        typeof(BasicConfigModule),
        typeof(TelriDorBillPublicServiceModules),
        typeof(TorreNexCoreModule),
        typeof(TorreNexCachesModule),
        typeof(ManufactureModule))]
    public class StartupModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.IocContainer.Register(
                Component
                    .For<TelriDor.Web.TelriDorSession, ITelriDorSession, IUserIdentifier, ITenantIdentifier, IDBIdentifier>()
                    .ImplementedBy<TelriDor.Web.TelriDorSession>()
                    .LifestylePerThread());
            IocManager.IocContainer.Register(Component.For<IUserContext, UserContext>().LifestyleTransient());
        }
    }
}
