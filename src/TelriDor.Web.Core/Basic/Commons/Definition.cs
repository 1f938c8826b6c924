namespace TelriDor.Web.Core.Basic.Commons
{
    /// <summary>
    /// Shared names of the base-data pages.
    /// </summary>
    public static class Definition
    {
        /// <summary>
        /// The root node id of a base-data category tree.
        /// </summary>
        public const string TreeRoot = "root";
    }
}
