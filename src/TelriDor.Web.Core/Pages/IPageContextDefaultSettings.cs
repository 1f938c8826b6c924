/*
 * Declares two binding contracts. One binds defaults into a Controller and returns nothing; the
 * other binds from an IPageController and returns a BinderLimitList.
 */
using TelriDor.Web.Core.Operator;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public interface IPageContextDefaultSettings
    {
        void DataBind(Controller controller);
    }

    public interface IPageContextWithLimitSettings
    {
        BinderLimitList DataBind(IPageController controller);
    }
}
