using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Ac.Model.QueryParams;

namespace Ac.Web.Core.Page
{
    /// <summary>
    /// 编辑页面父类。
    /// </summary>
    [NeedLogin]
    public abstract class EditPageController : PageController<InfoEditParams>
    {

    }
}
