namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    /// <summary>
    /// Flags on a bill's header. BalancedForBill is 1 when the bill is voided, and IsVerification
    /// is 1 when it is past the virtual month-end.
    /// </summary>
    public class ModifyAuditBillIndexState
    {
        /// <summary>
        /// 是否作废，1为作废
        /// </summary>
        public int BalancedForBill { get; set; }
        /// <summary>
        /// 是否超过虚拟月结，1为超过虚拟月结
        /// </summary>
        public int IsVerification { get; set; }
        /// <summary>
        /// 是否填写费用分摊
        /// </summary>
        public int CalledByBuyFeeShare { get; set; }
        /// <summary>
        /// 是否填写费用分摊
        /// </summary>
        public int CalledBySaleFeeShare { get; set; }
    }
}
