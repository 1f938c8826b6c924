using System;
using System.Threading.Tasks;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A parsed page, ready to run against a request's context.
    /// </summary>
    public interface IScript : IDisposable
    {
        IScript Compile();

        Task Run(ScriptContext context, HtmlTextWriter writer);
    }
}
