using System;

namespace Ac.Model.Cashier
{
    /// <summary>
    /// 账户余额期初表
    /// 描述：
    /// </summary>
    [Serializable]
    public class Ac_Bas_Cashier_Account_Init_Dto
    {
        /// <summary>
        /// Key of the opening-balance row; AcId further down carries the cashier account key
        /// separately, so the two must not be confused.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 账套
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 出纳账户ID
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 年初原币余额
        /// </summary>
        public decimal YearTotal { get; set; }

        /// <summary>
        /// 年初本币余额
        /// </summary>
        public decimal YearTotalY { get; set; }

        /// <summary>
        /// 年初累计借方原币发生额
        /// </summary>
        public decimal YearBorrow { get; set; }

        /// <summary>
        /// 年初累计借方本币发生额
        /// </summary>
        public decimal YearBorrowY { get; set; }

        /// <summary>
        /// 年初累计贷方原币发生额
        /// </summary>
        public decimal YearLoan { get; set; }

        /// <summary>
        /// 年初累计贷方本币发生额
        /// </summary>
        public decimal YearLoanY { get; set; }

        /// <summary>
        /// 期初原币余额
        /// </summary>
        public decimal IniTotal { get; set; }
        /// <summary>
        /// 期初本币余额
        /// </summary>
        public decimal IniTotalY { get; set; }

        /// <summary>
        /// Audit timestamps of the opening-balance row; ModifyDate stays null until the first
        /// change.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Fields from here down describe the cashier account joined onto the opening balance for
        /// display; they are not columns of the opening-balance table, and AcId is expected to
        /// match Caid.
        /// </summary>
        public long AcId { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int Aid { get; set; }
        public string BankName { get; set; }
        public string BankAccount { get; set; }
        public int AccountType { get; set; }
        public string AFullName { get; set; }


    }
}
