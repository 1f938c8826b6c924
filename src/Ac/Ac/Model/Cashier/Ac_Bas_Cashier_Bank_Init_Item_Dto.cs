using System;
using Ac.Model.Enum;


namespace Ac.Model.Cashier
{
    /// <summary>
    /// 银行账户余额调节年初表
    /// 描述：
    /// </summary>
     
    [Serializable]
    public class Ac_Bas_Cashier_Bank_Init_Item_Dto
    {
        /// <summary>
        /// Key of one year-start reconciliation item; DataType separates the enterprise items from
        /// the bank items, which BankReconciliationIniEditDto holds in separate lists.
        /// </summary>
        public long Id { get; set; }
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
        /// 数据类型
        /// </summary>
        public int DataType { get; set; }

               
        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime? BusinessDate { get; set; }
        /// <summary>
        /// 结算日期
        /// </summary>
        public DateTime? SettlementDate { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 经手人
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public long SettlementType { get; set; }

        /// <summary>
        /// 结算号
        /// </summary>
        public string SettlementNo { get; set; }
        
        /// <summary>
        /// 原币借方发生额
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 借方发生额
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 原币贷方发生额
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 贷方发生额
        /// </summary>
        public decimal LoanTotalY { get; set; }

        /// <summary>
        /// Display name of the handler Eid, filled by a join; the item table stores only Eid.
        /// </summary>
        public string Efullname { get; set; }

    }
}
