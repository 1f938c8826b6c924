/*
 * Contract for checking the program's license; the outcome is returned as a ResultInfo rather than
 * thrown.
 */
namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 许可校验(加密狗、站点、在线数)
    /// </summary>
    public interface ILicenseProvider
    {
        ResultInfo Validate();
    }
}
