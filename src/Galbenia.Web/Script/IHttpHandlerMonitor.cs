using System;
using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Watches each page and Ajax call: Before* may stop it, After* and SummaryProcess report on
    /// it, OnError sees its failure.
    /// </summary>
    public interface IHttpHandlerMonitor
    {
        bool BeforeScriptHandler(Controller controller, out string data);

        string AfterScriptHandler();

        bool BeforeAjaxHandler(object target, string methodName, object methodParams, out string data);

        string AfterAjaxHandler();

        void SummaryProcess(string beforeData, string afterData, HttpContext context);

        void OnError(HttpContext context, Exception exp);
    }
}
