namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// The bill types the bill header panel words its captions for (the claim unit of an insurance
    /// claim, the two settlement units of a cancelled full loss); compared by number with the page's
    /// billtype.
    /// </summary>
    public enum LocalBillType
    {
        // numbers not shown by the project
        LPAY = 1324,
        PTYPE_CANCELFULLLOSS = 1325
    }
}
