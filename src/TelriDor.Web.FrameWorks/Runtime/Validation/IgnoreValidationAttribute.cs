using System;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions
{
    /// <summary>
    /// 方法或参数不做参数校验
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property)]
    public class IgnoreValidationAttribute : Attribute
    {
    }
}
