using System;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 不处理忽略自定义特性驱动的  ObjectMemberNullValueHandler ，因为当<see cref="ValueHandlers.DefaultObjectMemberNullValueHandler"/>为对象中的集合对象做空值初始化处理时，就不需要 此标记了，但用户还是可以用此标签来控制
    /// </summary>
    public class SkipHandlerAttribute : Attribute
    {
    }
}
