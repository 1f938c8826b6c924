using System;

namespace TelriDor.Web.FrameWorks.Mapping
{
    /// <summary>
    /// 标在属性上: 该属性的对象按成员参与映射(MultMapConvertUtils 把整个源对象映射进目标的这类属性)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ScanPropertyMapAttribute : Attribute
    {
    }
}
