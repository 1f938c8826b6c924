namespace TelriDor.Web.ReportModules.RequestList
{
    /// <summary>
    /// The bill types the request list deletes and checks: the purchase order (301) and the purchase request (204)
    /// as BillType numbers them; the emergency purchase order's number is not shown by the project
    /// </summary>
    public enum BillTypeEnums
    {
        BillTypeRequest = 204,
        BillTypeOrder = 301,
        // numbers not shown by the project
        BillTypeOrderEmergent = 4400
    }
}
