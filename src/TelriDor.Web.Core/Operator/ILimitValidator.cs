using TelriDor.Web.Core.Operator.Common;
using TelriDor.Web.Core.Pages;
using System.Reflection;

namespace TelriDor.Web.Core.Operator
{
    public interface ILimitValidator
    {
        /// <summary>
        /// True when the data passes this validator.
        /// </summary>
        bool Invoke(ILimitData data);
    }

    /// <summary>
    /// Result of an authority check
    /// </summary>
    public enum LimitValidatorStatus
    {
        /// <summary>
        /// Zero is the default value, so an unset status reads as no authority.
        /// </summary>
        NonAuthority = 0,

        Skip = 1,

        Pass = 2
    }

    /// <summary>
    /// Authorization manager
    /// </summary>
    public interface ILimitValidatorManager
    {
        /// <summary>
        /// Check interface authority
        /// </summary>
        /// <param name="pageController"></param>
        /// <returns>Status of the check</returns>
        LimitValidatorStatus InvokePage(IPageController pageController);

        /// <summary>
        /// Check method of authority
        /// </summary>
        /// <param name="pageController"></param>
        /// <param name="method"></param>
        /// <param name="methodParams">method params</param>
        /// <returns>Status of the check</returns>
        LimitValidatorStatus InvokeMethod(IPageController pageController, MethodInfo method, object[] methodParams);
       
        /// <summary>
        /// Puts the limit results into the controller's context before the page uses them.
        /// </summary>
        void BindContext_Limit(IPageController pageController);
    }
}
