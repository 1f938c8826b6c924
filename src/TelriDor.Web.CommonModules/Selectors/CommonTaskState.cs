namespace TelriDor.Web.CommonModules.Selectors
{
    /// <summary>
    /// The completion state a source-order selector filters by, numbered as the order and QC
    /// selectors list them (SelectOrderBill, LoadBuyQCBill): 1 referenced but not completed, 2
    /// completed, 3 not completed, 4 not referenced
    /// </summary>
    public enum CommonTaskState
    {
        Referenced = 1,
        Completed = 2,
        Incompleted = 3,
        UnReferenced = 4
    }
}
