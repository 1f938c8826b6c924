/*
 * Returns paging totals for a voucher list: the total row count and, kept separate, the number of
 * vouchers.
 */
using System;
using Ac.Model.QueryParams.Accounting;
using Models;

namespace Ac.Model.Accounting
{
    [Serializable]
    public class VoucherListPageInfo
    {
        
        /// <summary>
        /// 总数量
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// 凭证数量
        /// </summary>

        public int VoucherCount { get; set; }
    }
}
