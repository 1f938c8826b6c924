/*
 * Application lifecycle hooks. At start it names the context keys used for client width and height
 * and stops data-directory monitoring; unhandled errors and shutdown are passed to the shared
 * logging helpers.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using System;
using System.Web;

namespace TelriDor.Web.CommonModules
{
    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {
            Settings.ClientWidthContextName = "ClientWidth";
            Settings.ClientHeightContextName = "ClientHeight";
            WebUtils.StopMonitorDataDirs();
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            WebUtils.LogApplicationError();
        }

        protected void Application_End(object sender, EventArgs e)
        {
            WebUtils.LogApplicationEnd();
        }
    }
}
