using TelriDor.Web.Core.Operator;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Data;

namespace TelriDor.Web.Core.Pages
{
    public interface IBillPageContextDefaultSettings : IPageContextDefaultSettings
    {
        /// <summary>
        /// Run before DataBind so settings exist when they are bound.
        /// </summary>
        void Initialize();
    }
}
