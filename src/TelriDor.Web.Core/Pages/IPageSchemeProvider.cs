/*
 * Takes a ScriptContext in Initialize and exposes a settable SchemeDto of query parameters.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public interface IPageSchemeProvider
    {
        void Initialize(ScriptContext context);

        SchemeDto QueryParams { get; set; }
    }
}
