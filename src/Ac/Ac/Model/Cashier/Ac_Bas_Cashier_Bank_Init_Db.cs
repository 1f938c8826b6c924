using System;
using Ac.Model.Enum;

using SqlSugar;

namespace Ac.Model.Cashier
{
    /// <summary>
    /// 银行账户余额调节年初表
    /// 描述：
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Cashier_Bank_Init")]
    public class Ac_Bas_Cashier_Bank_Init_Db : BasicsDb
    {
        /// <summary>
        /// 账套
        /// </summary>
        public int Sid { get;set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 出纳账户ID
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 企业方借方原币发生额
        /// </summary>
        public decimal EnterpriseBorrowTotal { get; set; }

        /// <summary>
        /// 企业方借方本币发生额
        /// </summary>
        public decimal EnterpriseBorrowTotalY { get; set; }

        /// <summary>
        /// 企业方贷方原币发生额
        /// </summary>
        public decimal EnterpriseLoanTotal { get; set; }

        /// <summary>
        /// 企业方贷方本币发生额
        /// </summary>
        public decimal EnterpriseLoanTotalY { get; set; }

        /// <summary>
        /// 企业方调节原币发生额
        /// </summary>
        public decimal EnterpriseAdjustTotal { get; set; }

        /// <summary>
        /// 本币金额调节
        /// </summary>
        public decimal EnterpriseAdjustTotalY { get; set; }

        /// <summary>
        /// 银行方借方原币发生额
        /// </summary>
        public decimal BankBorrowTotal { get; set; }

        /// <summary>
        /// 银行方借方本币发生额
        /// </summary>
        public decimal BankBorrowTotalY { get; set; }

        /// <summary>
        /// 银行方贷方原币发生额
        /// </summary>
        public decimal BankLoanTotal { get; set; }

        /// <summary>
        /// 银行方贷方本币发生额
        /// </summary>
        public decimal BankLoanTotalY { get; set; }

        /// <summary>
        /// 银行方调节原币发生额
        /// </summary>
        public decimal BankAdjustTotal { get; set; }

        /// <summary>
        /// 本币金额调节
        /// </summary>
        public decimal BankAdjustTotalY { get; set; }

        /// <summary>
        /// 银行期初原币金额
        /// </summary>
        public decimal BankIniTotal { get; set; }

        /// <summary>
        /// 银行期初本币金额
        /// </summary>
        public decimal BankIniTotalY { get; set; }
    }
}
