using Ac.Model.Enum.Bill;

namespace Models
{
    /// <summary>
    /// The voucher state names the cash flow distribution list filters on (Ac_Bill_Voucher_Index
    /// BillState and RedState).
    /// </summary>
    public static class Ac_Bill_VoucherState
    {
        public const BillState 作废 = BillState.Discard;
    }

    public static class Ac_Bill_VoucherRedState
    {
        /// <summary>
        /// 正常: not a red-reversal voucher, RedState 0 as the cash flow queries read it.
        /// </summary>
        public const BillRedState 正常 = BillRedState.None;
    }

    /// <summary>
    /// Ac_Bill_Voucher_Index.DistributionState: 0 not distributed, 2 distributed, as the
    /// automatic distribution and the distribution edit page write it.
    /// </summary>
    public static class Ac_Bill_VoucherDistribution
    {
        public const byte 分配完成 = 2;
    }
}
