using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// Row of the multi-column ledger. Unlike the subsidiary ledger, Direction here is a bool and
    /// Type is a plain int.
    /// </summary>
    [Serializable]
    public class MultiColumnLedgerListDto
    {
        /// <summary>
        /// 系统年
        /// </summary>
        public int FYear { get; set; }
        /// <summary>
        /// 系统月
        /// </summary>
        public int FMonth { get; set; }
        /// <summary>
        /// 排序Id
        /// </summary>
        public Int32 SortId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 凭证ID
        /// </summary>
        public Int64 VoucherId { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public Int32 Type { get; set; }
        /// <summary>
        /// 凭证号
        /// </summary>
        public string VoucherNoStr { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 辅助核算ID
        /// </summary>
        public int BaseInfoId { get; set; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public int Aid { get; set; }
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
        /// 币种ID
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 分录数量
        /// </summary>
        public decimal DetailQty { get; set; }
        /// <summary>
        /// 分录金额
        /// </summary>
        public decimal DetailTotal { get; set; }
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal DetailBorrowTotal { get; set; }
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal DetailLoanTotal { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public bool Direction { get; set; }
        /// <summary>
        /// 余额数量
        /// </summary>
        public decimal BalanceQty { get; set; }
        /// <summary>
        /// 余额单价
        /// </summary>
        public decimal BalancePrice { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public decimal BalanceTotal { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public decimal BalanceTotalY { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string bfullname { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string dfullname { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public string efullname { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public string brfullname { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public string pfullname { get; set; }

    }
}
