/*
 * Describes one voucher header built from a group of bills: the bill type, the grouping key, the
 * date and fiscal period, the grouped bill Ids and codes, a header remark, the summary type, and
 * the account-set open flag with its period start.
 */
using System;
using System.Collections.Generic;
using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Voucher;

namespace Ac.Model.Accounting.VoucherCreate
{
    public class VoucherIndexDto
    {
        public int BillType { get; set; }

        //这边也就是分组的key了，字段可以任意添加
        public object GroupKey { get; set; }

        public DateTime BillDate { get; set; }
        public short FYear { get; set; }

        public byte FMonth { get; set; }

        /// <summary>
        /// Both lists stay null until assigned.
        /// </summary>
        public List<long> BillNumberIds { get; set; }

        public string BillNumberIdStr { get; set; }

        public List<string> BillCodes { get; set; }

        public string IndexComment { get; set; }

        //使用的凭证摘要类型
        public VoucherSummaryType summaryType { get; set; }

        /// <summary>
        /// 是否启用账套
        /// </summary>
        public bool IsOpen { get; set; }
        /// <summary>
        /// 账期开始时间
        /// </summary>
        public DateTime AcStartDate { get; set; }
    }
}
