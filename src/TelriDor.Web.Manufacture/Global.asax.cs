/*
 * Application-level handlers for the manufacture site. At startup they set the context names under
 * which the client's width and height are kept and stop data-directory monitoring. Unhandled
 * errors and the application's end are each logged through WebUtils.
 */
using System;
using System.Web;
using System.Web.SessionState;
using TelriDor.DbConnection;
using TelriDor.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System.Runtime.Remoting;

namespace TelriDor.Web.Manufacture
{
    /// <summary>
    /// Global 的摘要说明
    /// </summary>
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
