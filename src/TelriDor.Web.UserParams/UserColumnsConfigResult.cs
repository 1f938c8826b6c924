namespace TelriDor.Web.UserParams
{
    /// <summary>
    ///运维系统设置响应参数集传输对象类.
    /// </summary>
    public class UserColumnsConfigResult
    {

    }
}
