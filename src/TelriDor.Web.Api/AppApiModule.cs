/*
 * A module whose install step runs the base install and then registers this assembly's types in
 * the container by convention.
 */
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.Api
{
    public class AppApiModule : AppModule
    {
        public override void Install()
        {
            base.Install(); //调用基类的方法
            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
