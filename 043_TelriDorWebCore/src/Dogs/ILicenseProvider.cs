using TelriDor;

namespace TelriDor.Web.Core.Dogs
{
    /// <summary>
    /// Checks the licence (the licensed user count) before a bill is posted or audited.
    /// </summary>
    public interface ILicenseProvider
    {
        ResultInfo Validate();
    }
}
