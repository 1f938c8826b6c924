using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// 科目余额表
    /// </summary>
    [Serializable]
    public class SupplementaryAccountingBalanceTableListDto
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
        /// 科目代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 父级
        /// </summary>
        public string ParId { get; set; }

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

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int Bid { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int Brid { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string bfullname { get; set; } = string.Empty;
        /// <summary>
        /// 部门
        /// </summary>
        public string dfullname { get; set; } = string.Empty;
        /// <summary>
        /// 职员
        /// </summary>
        public string efullname { get; set; } = string.Empty;
        /// <summary>
        /// 商品
        /// </summary>
        public string brfullname { get; set; } = string.Empty;
        /// <summary>
        /// 项目
        /// </summary>
        public string pfullname { get; set; } = string.Empty;

        /// <summary>
        /// 本年借方本位币
        /// </summary>
        public decimal YearBorrow { get; set; }
        /// <summary>
        /// 本年借方外币
        /// </summary>
        public decimal YearBorrowY { get; set; }

        /// <summary>
        /// 本年贷方本位币
        /// </summary>
        public decimal YearLoan { get; set; }
        /// <summary>
        /// 本年贷方外币
        /// </summary>
        public decimal YearLoanY { get; set; }
    }
}
