using System;

namespace Ac.Model.Cashier
{
    /// <summary>
    /// 
    /// </summary>
     
    [Serializable]
    public class BankReconciliationIniListDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long BankIniId { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string FullName { get; set; }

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
        /// 会计科目名称
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 年初企业方余额
        /// </summary>
        public decimal EnterpriseIniTotalY { get; set; }


        /// <summary>
        /// 企业方借方金额
        /// </summary>
        public decimal EnterpriseBorrowTotalY { get; set; }

        /// <summary>
        /// 企业方贷方金额
        /// </summary>
        public decimal EnterpriseLoanTotalY { get; set; }

        /// <summary>
        /// 企业方调节金额
        /// </summary>
        public decimal EnterpriseAdjustTotalY { get; set; }

        /// <summary>
        /// 银行期初原币金额
        /// </summary>
        public decimal BankIniTotalY { get; set; }

        /// <summary>
        /// 银行方金额
        /// </summary>
        public decimal BankBorrowTotalY { get; set; }

        /// <summary>
        /// 银行方贷方金额
        /// </summary>
        public decimal BankLoanTotalY { get; set; }

        /// <summary>
        /// 银行方调节金额
        /// </summary>
        public decimal BankAdjustTotalY { get; set; }


        /// <summary>
        /// 差额
        /// </summary>
        public decimal DifferenceTotal { get; set; }

    }
}
