namespace Ac.Model.Enum.Voucher
{
    /// <summary>
    /// 业务单据批量引入凭证的排序条件 (BusinessBillVoucherImportBatchQueryParams.SortCondition:
    /// 0 the default ascending order, 1 descending; by name, then by date)
    /// </summary>
    public enum VoucherBillSortCondition
    {
        SortConditionByName = 0,
        SortConditionByNameDesc = 1,
        SortConditionByDate = 2,
        SortConditionByDateDesc = 3
    }
}
