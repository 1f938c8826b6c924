/*
 * Carries the inputs for a profit-and-loss carry-forward request: account set, fiscal period, a
 * bill-date range, voucher date and type, a remark, and flags for posting, closing and separate
 * carry-forward.
 */
using System;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams.Accounting;
using Models;

namespace Ac.Model.Accounting
{
    [Serializable]
    public class ProfitAndLossCarriedForwardDto
    {
        public int Sid { get; set; }

        public short FYear { get; set; }

        public byte FMonth { get; set; }

        /// <summary>
        /// Non-nullable, so an unset bound reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime MinBillDate { get; set; }

        public DateTime MaxBillDate { get; set; }

        /// <summary>
        /// 凭证日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 立即过账
        /// </summary>
        public bool PostImmediately { get; set; }

        /// <summary>
        /// 结账
        /// </summary>
        public bool Closing { get; set; }

        /// <summary>
        /// 结转本年利润
        /// </summary>
        public bool CarryForwardSeparately { get; set; }
    }
}
