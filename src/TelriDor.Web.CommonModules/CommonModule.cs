/*
 * Registers this assembly's types with the container by convention, then binds the voucher and
 * bill-delete service interfaces to single shared instances.
 */
extern alias AcSdk;
using AcSdk::Tallenex.Sdk.S3;
using AcSdk::Tallenex.Sdk.S3.Service;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.CommonModules
{
    public class CommonModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
            IocManager.Register<IVoucherService, VoucherService>(DependencyLifeStyle.Singleton);
            IocManager.Register<IBillDeleteService, BillDeleteService>(DependencyLifeStyle.Singleton);//ac的云服务
        }
    }
}
