namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    /// <summary>
    /// The groupings the order search posts in GenScope when it makes purchase send bills from orders:
    /// the supplier and the employee at the numbers its buy bill generation reads them (GetGroupKey: 0
    /// the supplier, 3 the employee); the currency's number is not shown by the project
    /// </summary>
    public enum BillCollectType
    {
        GroupInputBillCollectType = 0,
        SupplierDeptCollectType = 3,
        // numbers not shown by the project
        CurrencyCollectType = 5
    }
}
