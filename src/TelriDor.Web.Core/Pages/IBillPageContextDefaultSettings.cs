/*
 * Extends the page-context DataBind contract with a parameterless Initialize step.
 */
using TelriDor.Web.Core.Operator;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public interface IBillPageContextDefaultSettings : IPageContextDefaultSettings
    {
        void Initialize();
    }
}
