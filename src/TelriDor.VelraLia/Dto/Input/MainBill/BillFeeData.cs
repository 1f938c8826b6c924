using System.Collections.Generic;


namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// One bill-level fee. The N-prefixed amounts are the internal-settlement counterparts.
    /// </summary>
    public class BillFeeData
    {
        /// <summary>
        /// 费用类型ID
        /// </summary>
        public string FeeAID { get; set; }

        /// <summary>
        /// 费用金额
        /// </summary>
        public string FeeTotal { get; set; }

        /// <summary>
        /// 内部结算费用金额
        /// </summary>
        public string NFeeTotal { get; set; }

        /// <summary>
        /// 控制费用金额
        /// </summary>
        public string FeePayTotal { get; set; }

        /// <summary>
        /// 内部结算控制费用金额
        /// </summary>
        public string NFeePayTotal { get; set; }

        /// <summary>
        /// 分摊至客户ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 支付方式列表（受控制费用支持生成多个收付款单）
        /// </summary>
        public List<FeePayData> FeePayDataList { get; set; }

    }

    /// <summary>
    /// One payment for a fee, made from account AID.
    /// </summary>
    public class FeePayData
    {
        /// <summary>
        /// 付款账户ID
        /// </summary>
        public string AID { get; set; }


        /// <summary>
        /// 付款金额
        /// </summary>
        public string PayTotal { get; set; }

        /// <summary>
        /// 内部结算付款金额
        /// </summary>
        public string NPayTotal { get; set; }
    }
}
