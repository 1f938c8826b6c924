using System;

namespace GartaDor.SDK
{
    /// <summary>
    /// 请求内容模型的基类：请求发出时序列化为请求的内容
    /// </summary>
    [Serializable]
    public abstract class AopObject
    {
    }
}
