/*
 * Describes one source bill for voucher generation: its fiscal year and month with a period end
 * date, a grouping key, and the bill's Id, code, date and remark.
 */
using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Voucher;

namespace Ac.Model.Accounting.VoucherCreate
{
    public class VoucherBillDto
    {
        //单据时间分组
        public short FYear { get; set; }
        public byte FMonth { get; set; }
        public global::System.DateTime FEndData { get; set; }

        //GroupKey
        public object GroupKey { get; set; }

        public long BillNumberId { get; set; }

        public string BillCode { get; set; }

        public global::System.DateTime BillDate { get; set; }
        /// <summary>
        /// 单据备注
        /// </summary>
        public string Comment { get; set; }
    }
}
