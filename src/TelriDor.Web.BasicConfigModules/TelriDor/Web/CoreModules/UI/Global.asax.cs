/*
 * ASP.NET application event handlers. On start they set the context names used for client width
 * and height and stop data-directory monitoring. Unhandled errors and application shutdown are
 * logged through WebUtils.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;
using System.Web;

namespace TelriDor.Web.CoreModules.UI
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
