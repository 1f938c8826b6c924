using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// 总账表
    /// </summary>
    [Serializable]
    public class GeneralLedgerListDto
    {
        /// <summary>
        /// 显示类型，0年 1月
        /// </summary>
        public int DateType { get; set; }
        /// <summary>
        /// 辅助主表ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 排序Id
        /// </summary>
        public Int32 SortId { get; set; }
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
        /// 年份
        /// </summary>
        public Int32 FYear { get; set; }
        /// <summary>
        /// 月份
        /// </summary>
        public Int32 FMonth { get; set; }
        /// <summary>
        /// 期间
        /// </summary>
        public string PeriodStr { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 币种ID
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 借方数量
        /// </summary>
        public decimal BorrowQty { get; set; }
        /// <summary>
        /// 贷方数量
        /// </summary>
        public decimal LoanQty { get; set; }
        /// <summary>
        /// 余额数量
        /// </summary>
        public decimal BalanceQty { get; set; }
        /// <summary>
        /// 余额单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 余额本币
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 余额原币
        /// </summary>
        public decimal TotalY { get; set; }
        /// <summary>
        /// 借方金额本币
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 借方金额原币
        /// </summary>
        public decimal BorrowTotalY { get; set; }
        /// <summary>
        /// 贷方金额本币
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 贷方金额原币
        /// </summary>
        public decimal LoanTotalY { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public int Direction { get; set; }
    }
}
