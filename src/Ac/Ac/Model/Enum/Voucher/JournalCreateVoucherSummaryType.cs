/*
 * Values run from 1 to 7 with none at 0, so default(JournalCreateVoucherSummaryType) matches no
 * member.
 */
using System;

namespace Ac.Model.Enum.Voucher
{
    /// <summary>
    /// 出纳日记账生成凭证的汇总方式 (0无效)
    /// </summary>
    public enum JournalCreateVoucherSummaryType
    {
        按单生成 = 1,
        每单每科目按业务日期合并 = 2,
        每单每科目合并 = 3,
        每日每科目合并 = 4,
        每日每科目下所有辅助核算项合并 = 5,
        每日所有科目合并 = 6,
        每日的所有科目下所有辅助核算项合并 = 7
    }
}
