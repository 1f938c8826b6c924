namespace TelriDor.Web.Authorizations
{
    /// <summary>
    /// Checks at login whether the user may come online (the licensed user count) and then writes
    /// the login into the session.
    /// </summary>
    public interface ILoginUserOnlineValidation
    {
        void LoginUser();
    }
}
