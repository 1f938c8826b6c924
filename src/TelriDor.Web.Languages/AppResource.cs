namespace TelriDor.Web.Languages
{
    /// <summary>
    /// The fee-share message of the whole-bill import checks, worded as the sale and order imports
    /// word it.
    /// </summary>
    public class AppResource
    {
        public const string FareInVaildate = "表体“费用金额”的和与表尾“费用金额”的值不等！";
    }
}
