using System;
using Galbenia.Web.Ajax;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// What a login check is asked about: a page (ControllerType) or an Ajax method.
    /// </summary>
    public class LoginValidationInfo
    {
        public bool IsAjax { get; set; }
        public bool NeedLogin { get; set; }
        public bool IsAsyncRequest { get; set; }
        public HttpContext HttpContext { get; set; }
        public ScriptContext ScriptContext { get; set; }
        public Type ControllerType { get; set; }
        public WebServiceMethodData WebServiceMethodData { get; set; }
    }
}
