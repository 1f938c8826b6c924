namespace TelriDor.Web.FrameWorks.Runtime.Validation.Licenses
{
    /// <summary>
    /// Marks a bill service whose calls are under the licence check.
    /// </summary>
    public interface ILicenseIdentifier
    {
    }
}
