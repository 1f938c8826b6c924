/*
 * Applies default report settings onto a given ScriptContext.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public interface IReportPageConfiguration
    {
        void ContextBindDefaultSettings(ScriptContext context);
    }
}
