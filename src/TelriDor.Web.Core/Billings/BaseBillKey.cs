namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// The keys a bill page posts to move to the bill before or after the one it shows.
    /// </summary>
    public static class BaseBillKey
    {
        /// <summary>
        /// The bill shown now.
        /// </summary>
        public const string billNumberID = "billNumberID";

        /// <summary>
        /// 1 for the bill before, 0 for the bill after.
        /// </summary>
        public const string falg = "falg";
    }
}
