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
    [SugarTable("Ac_Bas_Cashier_Bank_Init_Item")]
    public class Ac_Bas_Cashier_Bank_Init_Item_Db : BasicsDb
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
        /// 对账状态
        /// </summary>
        public int AccountCheckState { get; set; }

        /// <summary>
        /// 对账日期
        /// </summary>
        public DateTime? AccountCheckDate { get; set; }
    }
}
