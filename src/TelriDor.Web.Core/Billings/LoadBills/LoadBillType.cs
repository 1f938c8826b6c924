namespace TelriDor.Web.Core.Billings.LoadBills
{
    /// <summary>
    /// Only ModifyAuditBill is explicit (0). NewBill and LoadBil follow as 1 and 2.
    /// </summary>
    public enum LoadBillType
    {
        /// <summary>
        /// 审核修改
        /// </summary>
        ModifyAuditBill = 0,

        /// <summary>
        /// 产生新单
        /// </summary>
        NewBill,

        /// <summary>
        /// 加载已有单据
        /// </summary>
        LoadBil
    }
}
