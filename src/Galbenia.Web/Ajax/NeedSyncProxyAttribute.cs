using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 客户端需要同步调用的 Ajax 方法（或其所在类）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class NeedSyncProxyAttribute : Attribute
    {
    }
}
