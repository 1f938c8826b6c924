using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 银行余额表
    /// </summary>
    [Serializable]
    public class BankBalanceTableDto
    {
        /// <summary>
        /// 出纳账户ID
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 关联会计科目
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 会计科目名称
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 开户银行
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// 银行账号
        /// </summary>
        public string BankAccount { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public int AccountType { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BookTotal { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BookTotalAdjust { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BankTotal { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BankTotalAdjust { get; set; }

        /// <summary>
        /// 差额
        /// </summary>
        public decimal DifferenceTotal { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
    }
}
