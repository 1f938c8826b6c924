namespace Galbenia.Web.Script
{
    /// <summary>
    /// Tells whether a page or Ajax call may run for the current user; null means it may.
    /// </summary>
    public interface ILoginChecker
    {
        BusinessLoginInfo CheckHasLogin(LoginValidationInfo validationInfo);
    }
}
