using System.Text;
using System.Threading.Tasks;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script.UI;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// Renders a page on the server into a buffer (page renderer stand-in: the page is run
    /// through the plain-HTML script).
    /// </summary>
    internal static class GspxResolveHandler
    {
        public static void GetGspxCache(HttpResponse response, ScriptContext scriptContext, StringBuilder buffer)
        {
            IScript script = GspxMiddleware.CompileScript(scriptContext, scriptContext.Environment);
            try
            {
                script.Run(scriptContext, new HtmlTextWriter(buffer, false)).GetAwaiter().GetResult();
            }
            finally
            {
                script.Dispose();
            }
        }
    }
}
