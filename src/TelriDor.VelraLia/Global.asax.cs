/*
 * Hooks ASP.NET application events. On start it sets the context names for client width and height
 * and stops data directory monitoring. It also logs application errors and shutdown.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;
using System.Web;

namespace TelriDor.VelraLia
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
