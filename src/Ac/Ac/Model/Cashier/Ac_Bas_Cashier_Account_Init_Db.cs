using System;
using SqlSugar;
namespace Ac.Model.Cashier
{
    /// <summary>
    /// 账户余额期初表
    /// 描述：
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Cashier_Account_Init")]
    public class Ac_Bas_Cashier_Account_Init_Db : BasicsDb
    {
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

    }
}
