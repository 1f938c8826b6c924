using System;

namespace Ac.Model.Bill
{
    /// <summary>
    /// 凭证业务清单数据实体
    /// </summary>
    [Serializable]
    public class VoucherBusinessBillDto
    {
        /// <summary>
        /// 凭证id
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 业务类型：1--》销售  2--》采购
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 业务单据id
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 业务单据打开页面的Url
        /// </summary>
        public string BillUrl { get; set; }
    }
}
