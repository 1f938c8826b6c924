using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 出纳日记账变态账关系表
    /// 描述：
    /// </summary>
    [Serializable]
    public class CashierAccountiTeconciliationTempDto
    {
        /// <summary>
        /// 出纳账户ID
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 会计科目ID
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 本期借方
        /// </summary>
        public decimal JTotal { get; set; }
        /// <summary>
        /// 本期贷方
        /// </summary>
        public decimal DTotal { get; set; }

    }
}
