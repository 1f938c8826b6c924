/*
 * Handles ASP.NET application lifetime events by delegating to WebUtils: at start it names the
 * context keys for client width and height before calling StopMonitorDataDirs, and the error and
 * end events each make one logging call.
 */
using System;
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            //---设置全局变量--//
            Settings.ClientWidthContextName = "ClientWidth";
            Settings.ClientHeightContextName = "ClientHeight";

            WebUtils.StopMonitorDataDirs();
        }

        /// <summary>
        /// 发生未捕获的程序异常时，将异常信息写到日志中
        /// </summary>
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
