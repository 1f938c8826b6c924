/*
 * Implements the handler monitor hooks as no-ops: both before-hooks let the call proceed with
 * empty data, both after-hooks return empty strings, and the error and summary callbacks do
 * nothing.
 */
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using System;
using System.Web;

namespace Ac.Web.Ui.AppStart.Galbenia
{
    /// <summary>
    /// 页面配置
    /// </summary>
    public class CapraHandlerMonitor : IHttpHandlerMonitor
    {
        public string AfterAjaxHandler()
        {
            return string.Empty;
        }

        public string AfterScriptHandler()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returning true with empty data lets the Ajax call go ahead unchanged.
        /// </summary>
        public bool BeforeAjaxHandler(object target, string methodName, object methodParams, out string data)
        {
            data = string.Empty;
            return true;
        }

        public bool BeforeScriptHandler(Controller controller, out string data)
        {
            data = string.Empty;
            return true;
        }

        public void OnError(HttpContext context, Exception exp)
        {
        }

        public void SummaryProcess(string beforeData, string afterData, HttpContext context)
        {
        }
    }
}
