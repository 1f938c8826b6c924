namespace TelriDor.Web.Authorizations
{
    /// <summary>
    /// The outcome of OnlineUserCheck.CheckSessionUser.
    /// </summary>
    public enum CheckLoginUserStatus
    {
        // numbers not shown by the project
        Pass = 0,
        Context_NULL = 1,
        Login_Not_Exists = 2
    }
}
