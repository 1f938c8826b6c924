/*
 * OWIN startup hook that adds SignalR endpoints to the application pipeline.
 */
using TelriDor.Web.Core.SignalR;
using Owin;

namespace TelriDor.Web 
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.MapSignalR();
        }
    }
}
