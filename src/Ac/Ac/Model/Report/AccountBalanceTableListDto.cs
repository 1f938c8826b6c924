using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// 科目余额表
    /// </summary>
    [Serializable]
    public class AccountBalanceTableListDto
    {
        /// <summary>
        /// 排序Id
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
        /// 期初方向
        /// </summary>
        public int IniDirection { get; set; }
        /// <summary>
        /// 期初数量
        /// </summary>
        public decimal IniQty { get; set; }
        /// <summary>
        /// 期初单价
        /// </summary>
        public decimal IniPrice { get; set; }
        /// <summary>
        /// 期初原币
        /// </summary>
        public decimal IniTotalY { get; set; }
        /// <summary>
        /// 期初本币
        /// </summary>
        public decimal IniTotal { get; set; }
        /// <summary>
        /// 本期借方数量
        /// </summary>
        public decimal CurrentBorrowQty { get; set; }
        /// <summary>
        /// 本期借方原币
        /// </summary>
        public decimal CurrentBorrowTotalY { get; set; }
        /// <summary>
        /// 本期借方本币
        /// </summary>
        public decimal CurrentBorrowTotal { get; set; }
        /// <summary>
        /// 本期贷方数量
        /// </summary>
        public decimal CurrentLoanQty { get; set; }
        /// <summary>
        /// 本期贷方原币
        /// </summary>
        public decimal CurrentLoanTotalY { get; set; }
        /// <summary>
        /// 本期贷方本币
        /// </summary>
        public decimal CurrentLoanTotal { get; set; }
        /// <summary>
        /// 本年借方数量
        /// </summary>
        public decimal YearBorrowQty { get; set; }
        /// <summary>
        /// 本年借方原币
        /// </summary>
        public decimal YearBorrowTotalY { get; set; }
        /// <summary>
        /// 本年借方本币
        /// </summary>
        public decimal YearBorrowTotal { get; set; }
        /// <summary>
        /// 本年贷方数量
        /// </summary>
        public decimal YearLoanQty { get; set; }
        /// <summary>
        /// 本年贷方原币
        /// </summary>
        public decimal YearLoanTotalY { get; set; }
        /// <summary>
        /// 本年贷方本币
        /// </summary>
        public decimal YearLoanTotal { get; set; }
        /// <summary>
        /// 余额方向
        /// </summary>
        public int EndDirection { get; set; }
        /// <summary>
        /// 余额数量
        /// </summary>
        public decimal EndQty { get; set; }
        /// <summary>
        /// 余额单价
        /// </summary>
        public decimal EndPrice { get; set; }
        /// <summary>
        /// 余额原币
        /// </summary>
        public decimal EndTotalY { get; set; }
        /// <summary>
        /// 余额本币
        /// </summary>
        public decimal EndTotal { get; set; }
    }
}
