namespace TelriDor.Web.OpManage.Core.LoginCenterApi.Dtos
{
    /// <summary>
    /// The content of the login centre's answer to Company/Add; no caller reads its members.
    /// </summary>
    public class LoginCenterUpdateStatus
    {
    }
}
