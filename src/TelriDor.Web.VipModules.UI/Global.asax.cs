/*
 * Application lifecycle hooks. On start, it sets the context names used for client width and
 * height and stops data-directory monitoring. Application errors and shutdown are handed to
 * WebUtils for logging.
 */
using System;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.VipModules.UI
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
