/*
 * Runs a page check for one string limit key and reports the outcome as a bool.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Operator.Power
{
    public interface IPageExecute
    {
        bool Invoke(string limitKey);
    }
}
