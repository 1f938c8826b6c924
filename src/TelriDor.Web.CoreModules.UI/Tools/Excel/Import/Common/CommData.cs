namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common
{
    /// <summary>
    /// Shared kinds of the bill imports' lookup steps.
    /// </summary>
    public static class CommData
    {
        /// <summary>
        /// Which partner column of a bill row a partner lookup reads (BtypeProcess): the bill head
        /// step passes 0 for the trading partner and 1 for the settlement partner.
        /// </summary>
        public enum DictBtype
        {
            KDealB = 0,
            KBtype = 1,
            // numbers not shown by the project
            Supply = 2,
        }
    }
}
