namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    /// <summary>
    /// 单据表状态信息
    /// </summary>
    public class ModifyAuditBillIndexState
    {
        #region 通用属性
        /// <summary>
        /// 单据核销状态
        /// </summary>
        public int BalancedForBill { get; set; }

        /// <summary>
        /// 发票核销状态
        /// </summary>
        public int IsVerification { get; set; }

        /// <summary>
        /// 是否物流单生成房租分摊单据
        /// </summary>
        public int CalledByBuyFeeShare { get; set; }

        /// <summary>
        /// 是否物流单生成房租分摊单据
        /// </summary>
        public int CalledBySaleFeeShare { get; set; }
        #endregion
    }
}
