/*
 * Carries the per-method settings read when WebServiceData builds its method table from the
 * methods marked with this attribute.
 */
using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 标记可由 页面.gspx.ajax/方法名 调用的方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WebMethodAttribute : Attribute
    {
        public WebMethodAttribute()
        {
        }

        /// <summary>
        /// needLogin defaults to true like the property does, so both constructors leave NeedLogin
        /// true unless it is set.
        /// </summary>
        public WebMethodAttribute(string apiName, bool needLogin = true)
        {
            ApiName = apiName;
            NeedLogin = needLogin;
        }

        /// <summary>
        /// 对外接口名
        /// </summary>
        public string ApiName { get; set; }

        /// <summary>
        /// 页面类要求登录时，本方法是否也要求登录
        /// </summary>
        public bool NeedLogin { get; set; } = true;

        public string Filter { get; set; }

        public bool ReadOnlySession { get; set; }
    }
}
