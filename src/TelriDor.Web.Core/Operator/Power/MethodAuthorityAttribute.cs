/*
 * Marks a method with the enum value of the permission it needs and, optionally, its own validator
 * type. InvokeMethod prefers this validator type over the page's. Only one is allowed per method.
 */
using System;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// 功能权限配置
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method, AllowMultiple = false)]
    public class MethodAuthorityAttribute:Attribute
    {
        /// <summary>
        /// 方法权限构造
        /// </summary>
        /// <param name="limitKey">限权编码</param>
        /// <param name="limitValidatorCustomType">限权类,未设置时则使用页面权限配置</param>
        public MethodAuthorityAttribute(object limitKey,Type limitValidatorCustomType=null)
        {
            // A null type leaves the choice to the page's AuthorityProviderAttribute.
            this.LimitValidatorType = limitValidatorCustomType;
            // The key is required and must be an enum, so null or any other value throws. An enum
            // value such as X.Save gives LimitKey "Save".
            if (!(limitKey is Enum))
            {
                throw new FatalException("limitKey只支持枚举类型");
            }
            this.LimitEnum = (Enum)limitKey;
            this.LimitKey = limitKey.ToString();
        }

        /// <summary>
        /// 限权类
        /// </summary>
        public Type LimitValidatorType { get; private set; }

        /// <summary>
        /// 限权编码
        /// </summary>
        public Enum LimitEnum { get; private set; }

        /// <summary>
        /// 限权编码字符
        /// </summary>
        public string LimitKey { get; private set; }
    }
}
