namespace TelriDor.Web.CoreModules.UI.Credence
{
    /// <summary>
    /// The stored procedures the credence pages call by name.
    /// </summary>
    public static class SPNames
    {
        /// <summary>
        /// The account lines of one bill, by @billNumber and @billType (GP_VIEWACCOUNTEX is its form for the credence providers).
        /// </summary>
        public const string ViewAccount = "GP_VIEWACCOUNT";
    }
}
