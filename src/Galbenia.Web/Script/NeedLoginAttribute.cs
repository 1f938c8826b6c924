using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 页面或服务类要求已登录
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NeedLoginAttribute : Attribute
    {
    }
}
