using System;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.Licenses
{
    /// <summary>
    /// 方法调用前校验许可(ILicenseProvider.Validate), 未通过时不执行
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LicenseValidationAttribute : Attribute
    {
    }
}
