/*
 * Holds one voucher row for the cash flow allocation detail list: the voucher's id, date, number,
 * type and amount. TypeStr turns the type and number into a display label.
 */
using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 现金流量表分配表列表数据 返回
    /// </summary>
    [Serializable]
    public class FlowMeterDetailsListDto
    {
        /// <summary>
        /// 凭证ID
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 凭证日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; }
        /// <summary>
        /// 凭证类型 带数字
        /// </summary>
        public string TypeStr
        {
            // The label is worked out again on every read and never stored, so changing Type or
            // VoucherNo changes it at once.
            get
            {
                // Only four types get a prefix; for example Collect with VoucherNo 12 gives
                // "收_12". Any other type gives an empty string.
                if (Type == BillVoucherType.Remember)
                    return $"记_{VoucherNo}";
                else if (Type == BillVoucherType.Collect)
                    return $"收_{VoucherNo}";
                else if (Type == BillVoucherType.Pay)
                    return $"付_{VoucherNo}";
                else if (Type == BillVoucherType.Turn)
                    return $"转_{VoucherNo}";
                else
                    return string.Empty;
            }
        }
        /// <summary>
        /// 凭证金额
        /// </summary>
        public decimal Total { get; set; }
    }
}
