using System;
using SqlSugar;

namespace Ac.Model.Cashier.Bill
{

    /// <summary>
    /// 出纳管理---业务录入---账户     表实体
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Cashier_Account")]
    public class Ac_Bill_Cashier_Account_Db:BasicsDb
    {
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 账户日期
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public long SettlementType { get; set; }

        /// <summary>
        /// 结算方式名称(退货使用字段)
        /// </summary>
        public string SettlementNo { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 客商
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }

        /// <summary>
        /// 余额表借项
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 余额表贷项
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 原币余额表借项
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 原币余额表贷项
        /// </summary>
        public decimal LoanTotalY { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 凭证来源  0--》本系统生成  1--》账务系统生成
        /// </summary>
        public int SourceType { get; set; }

        /// <summary>
        /// 日记账JournalId  
        /// </summary>
        public long JournalId { get; set; }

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
