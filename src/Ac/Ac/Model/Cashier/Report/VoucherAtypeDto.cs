using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 凭证对方账户Dto
    /// </summary>
    [Serializable]
    public class VoucherAtypeDto
    {
        /// <summary>
        /// 凭证id
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 借方账户
        /// </summary>
        public int BorrowAid { get; set; }
        /// <summary>
        /// 贷方账户
        /// </summary>
        public int LoanAid { get; set; }
    }
}
