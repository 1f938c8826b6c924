using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 页面或服务类不要求登录 (it wins over a login attribute on the same page)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NoNeedLoginAttribute : Attribute
    {
    }
}
