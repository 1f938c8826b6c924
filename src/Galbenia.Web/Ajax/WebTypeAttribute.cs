using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 客户端脚本中也要用到的类型（枚举、参数类）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct)]
    public class WebTypeAttribute : Attribute
    {
    }
}
