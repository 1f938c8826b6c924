namespace TelriDor.Web.Logger.BillOperationLog
{
    /// <summary>
    /// The finer operation kinds a bill's generation logs under, as BillOperationType (the order search
    /// casts them to it when it saves the buy bills made from orders)
    /// </summary>
    public enum BillOperationDetailType
    {
        /// <summary>
        /// 采购订单生成的采购入库单 (numbers not shown by the project)
        /// </summary>
        ShoppingBillFromOrderAdd = 4400
    }
}
