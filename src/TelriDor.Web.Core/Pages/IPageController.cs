/*
 * Gives page code one handle on its authority provider, script context, limit manager,
 * configuration, login checker and interaction parameters; all are getters, so the implementation
 * fixes them.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Web;

namespace TelriDor.Web.Core.Pages
{
    public interface IPageController
    {
        AuthorityProviderAttribute AuthorityProvider { get; }

        ScriptContext Context { get; }

        /// <summary>
        /// The InvokePage and InvokeMethod calls on LimitManager take an IPageController as their
        /// argument, so the controller normally passes itself back in.
        /// </summary>
        ILimitValidatorManager LimitManager { get; }

        IPageControllerConfiguration Configuration { get; }

        /// <summary>
        /// 验证用户会话
        /// </summary>
        ICheckUserLogin CheckLogin { get; }

        /// <summary>
        /// 业务交互参数
        /// </summary>
        IPageParams Params { get; }
    }
}
