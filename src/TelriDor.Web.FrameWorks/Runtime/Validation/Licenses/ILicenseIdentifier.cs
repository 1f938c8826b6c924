namespace TelriDor.Web.FrameWorks.Runtime.Validation.Licenses
{
    /// <summary>
    /// 标记受许可校验的服务: 其 [LicenseValidation] 方法调用前校验许可
    /// </summary>
    public interface ILicenseIdentifier
    {
    }
}
