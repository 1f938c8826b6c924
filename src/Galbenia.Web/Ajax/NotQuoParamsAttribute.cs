using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 参数中的单引号不做替换
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class NotQuoParamsAttribute : Attribute
    {
    }
}
