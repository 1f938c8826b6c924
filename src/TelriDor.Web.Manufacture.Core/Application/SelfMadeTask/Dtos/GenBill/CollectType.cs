using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill
{
    /// <summary>
    /// Flags enum: values are distinct powers of two, so grouping keys combine by bitwise OR. For
    /// example, WID | EID = 3 groups by both keys, and WID | EID | DID = 7 uses all three. A new
    /// member must take the next free bit (8), or it would overlap an existing key.
    /// </summary>
    [Flags]
    public enum CollectType
    {
        /// <summary>
        /// 计划单号
        /// </summary>
        WID = 1,
        /// <summary>
        /// 供应商ID
        /// </summary>
        EID = 2,
        /// <summary>
        /// 单据明细ID
        /// </summary>
        DID = 4,
        // the task report page's groupings (its GenScope codes 0, 3 and 4), each on the next free bit; numbers not shown by the project
        没有 = 0,
        生产任务 = 8,
        工序 = 16,
        步骤 = 32
    }
}
