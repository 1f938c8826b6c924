/*
 * Application hooks: at start it sets the context names for client width and height and calls
 * WebUtils.StopMonitorDataDirs, and it passes application errors and shutdown to WebUtils for
 * logging.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;
using System.Web;

namespace TelriDor.Web.Api
{
    public class Global : HttpApplication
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
