/*
 * Base controllers for pages that can be reached without login. Both constructors switch off user
 * params, the login requirement and the limit validator on the inherited configuration. The
 * non-generic one fixes the params type to FxHashBaseParams and sets the same flags again after
 * its base constructor has run.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public abstract class NoNeedLoginPageController<P> : ParamsPagerController<P> where P : IPageParams
    {
        public NoNeedLoginPageController() : base()
        {
            var c = this.Configuration;
            c.PageAllowUserParams = false;
            c.IsNeedLogin = false;
            c.IsLimitValidator = false;
        }

    }
    public abstract class NoNeedLoginPageController : NoNeedLoginPageController<FxHashBaseParams>
    {
        public NoNeedLoginPageController() : base()
        {
            var c = this.Configuration;
            c.PageAllowUserParams = false;
            c.IsNeedLogin = false;
            c.IsLimitValidator = false;
        }

    }
}
