using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 页面或服务类要求已登录
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NeedLoginAttribute : Attribute
    {
    }
}
