using System;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// May replace the controller class found for a page (registered in the IoC container).
    /// </summary>
    public interface IScriptController
    {
        Type GetControllerType(string controllerName, Type foundType, HttpRequest request);
    }
}
