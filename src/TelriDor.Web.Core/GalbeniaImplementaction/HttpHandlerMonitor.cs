/*
 * A monitor implementation with no effect of its own. Both Before hooks return true with empty
 * data, both After hooks return empty strings, and OnError and SummaryProcess have no code.
 */
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using System;
using System.Web;

namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public class HttpHandlerMonitor : IHttpHandlerMonitor
    {
        public string AfterAjaxHandler()
        {
            //"AjaxHandler 输出(html)"
            return string.Empty;
        }

        public string AfterScriptHandler()
        {
            //"ScriptHandler 输出(html)"
            return string.Empty;
        }

        public bool BeforeAjaxHandler(object target, string methodName,object methodParams,out string data)
        {
            // data must be assigned before the method returns because it is an out parameter, so
            // it is set to an empty string.
            data = "";
            return true;
        }

        public bool BeforeScriptHandler(Controller controller, out string data)
        {
            data = "";
            return true;
        }

        public void OnError(HttpContext context, Exception exp)
        {
            //"出现的异常信息"
        }

        public void SummaryProcess(string beforeData, string afterData, HttpContext context)
        {
        }
    }
}
