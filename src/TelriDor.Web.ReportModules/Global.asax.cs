/*
 * Application-level hooks for the site. At start it sets the context names under which client
 * width and height are looked up and calls WebUtils.StopMonitorDataDirs. Unhandled errors and
 * application shutdown are passed to WebUtils logging.
 */
using System;

using Galbenia.ModelMapping;
using Galbenia.Web;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controls;
using Galbenia.Dependency;

namespace TelriDor.Web.ReportModules
{
    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {
            // Application_Start runs once, before the first request is served, so every page sees
            // these names.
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
