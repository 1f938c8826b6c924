using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Bill
{
    /// <summary>
    /// 凭证编码传入参数
    /// </summary>
    [Serializable]
    public class VocherNoCodeDto
    {
        /// <summary>
        /// 账套ID
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 账户日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; } = BillVoucherType.Remember;
    }
}
