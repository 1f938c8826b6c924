using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// Yearly debit and credit summary per account. Values with a Y suffix are in the original
    /// currency, the others in the base currency.
    /// </summary>
    [Serializable]
    public class AccountSummaryListDto
    {
        /// <summary>
        /// SortId fixes the display order.
        /// </summary>
        public Int32 SortId { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public Int32 Type { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 科目编码
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 科目类型Id
        /// </summary>
        public int AtypeDirection { get; set; }

        /// <summary>
        /// 科目子节点
        /// </summary>
        public Int32 SonNum { get; set; }

        /// <summary>
        ///级别
        /// </summary>
        public Int32 Leveal { get; set; }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 科目代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 币种ID
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 本年借方原币
        /// </summary>
        public decimal BorrowTotalY { get; set; }
        /// <summary>
        /// 本年借方本币
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 本年贷方原币
        /// </summary>
        public decimal LoanTotalY { get; set; }
        /// <summary>
        /// 本年贷方本币
        /// </summary>
        public decimal LoanTotal { get; set; }
    }
}
