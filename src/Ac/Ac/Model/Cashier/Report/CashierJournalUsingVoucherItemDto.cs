using System;
using System.Collections.Generic;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 使用已经生成凭证业务数据生成出纳主表数据
    /// </summary>
    [Serializable]
    public class CashierJournalUsingVoucherItemDto
    {
        /// <summary>
        /// 日期条件类型: 1--账户日期,2--业务日期
        /// </summary>
        public int CreateDateType { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public List<CashierJournalUsingVoucherListDto> Details { get; set; }
        /// <summary>
        /// 凭证来源  0--》本系统生成  1--》账务系统生成
        /// </summary>
        public int SourceType { get; set; }
    }
}
