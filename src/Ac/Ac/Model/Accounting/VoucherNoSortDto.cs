using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// 凭证号排序
    /// </summary>
    [Serializable]
    public class VoucherNoSortDto
    {
        /// <summary>
        /// 排序规则
        /// 12：凭证类别
        /// 21：日期
        /// 22：单据号
        /// 24：制单人
        /// </summary>
        public int SortRule { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; }
    }
}
