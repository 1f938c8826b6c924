/*
 * Marks a page class with the validator type that checks its access and, optionally, the enum
 * value naming the page's limit. LimitValidatorManager reads LimitValidatorType, PageLimitKey and
 * PageLimitStr to build and run the check. Only one is allowed per class.
 */
using System;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// 页面权限配置
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false)]
    public class AuthorityProviderAttribute : Attribute
    {
        /// <summary>
        /// 限权构造
        /// </summary>
        /// <param name="limitValidatorCustomType">限权类</param>
        /// <param name="limitKey">限权编码</param>
        public AuthorityProviderAttribute(Type limitValidatorCustomType, object limitKey = null)
        {
            this.LimitValidatorType = limitValidatorCustomType;
            // Without a key, PageLimitKey and PageLimitStr stay null, which makes InvokePage
            // return Skip.
            if (limitKey == null) return;

            // A key that is not an enum throws at attribute construction. An enum value such as
            // X.Edit gives PageLimitStr "Edit".
            if (!(limitKey is Enum))
            {
                throw new FatalException("limitKey只支持枚举类型");
            }
            this.PageLimitKey = (Enum)limitKey;
            this.PageLimitStr = limitKey.ToString();
        }

        /// <summary>
        /// 限权类
        /// </summary>
        public Type LimitValidatorType { get; private set; }

        /// <summary>
        /// 限权编码
        /// </summary>
        public Enum PageLimitKey { get; private set; }

        /// <summary>
        /// 页面编码字符
        /// </summary>
        public string PageLimitStr { get; private set; }
    }
}
