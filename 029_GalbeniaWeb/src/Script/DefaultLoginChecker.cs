namespace Galbenia.Web.Script
{
    /// <summary>
    /// Used while the program registers no ILoginChecker: it leaves the check to the pages
    /// themselves.
    /// </summary>
    internal sealed class DefaultLoginChecker : ILoginChecker
    {
        public static readonly DefaultLoginChecker Instance = new DefaultLoginChecker();

        public BusinessLoginInfo CheckHasLogin(LoginValidationInfo validationInfo)
        {
            return null;
        }
    }
}
