/*
 * Non-generic parameter controller base with FxHashBaseParams fixed as its params type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public abstract class ParamsPagerController : ParamsPagerController<FxHashBaseParams>
    {
    }
}
