using Ac.Model.Enum.Bill;
using System;
using System.ComponentModel;

namespace Ac.Model.Report
{
    /// <summary>
    /// 明细账
    /// </summary>
    [Serializable]
    public class SubsidiaryLedgerListDto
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
        [Description("单据日期")]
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
        public BillVoucherType Type { get; set; }


        /// <summary>
        /// 凭证号
        /// </summary>
        [Description("凭证号")]
        public string VoucherNoStr { get; set; }




        /// <summary>
        /// 摘要
        /// </summary>
        [Description("摘要")]
        public string DetailsComment { get; set; }

        /// <summary>
        /// 对方科目
        /// </summary>
        [Description("对方科目")]
        public string OtherAccountStr { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public Int64 Id { get; set; }
        /// <summary>
        /// Mid
        /// </summary>
        public Int64 Mid { get; set; }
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
        /// 仓库ID
        /// </summary>
        public int Kid { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int Brid { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public int PrId { get; set; }
        /// <summary>
        /// 业务类型ID
        /// </summary>
        public int Sid { get; set; }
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
        [Description("汇率")]
        public decimal Rate { get; set; }
        /// <summary>
        /// 分录数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 借方数量
        /// </summary>
        [Description("借方数量")]
        public decimal BorrowQty { get; set; }
        /// <summary>
        /// 贷方数量
        /// </summary>
        [Description("贷方数量")]
        public decimal LoanQty { get; set; }
        /// <summary>
        /// 余额数量
        /// </summary>
        [Description("余额数量")]
        public decimal BalanceQty { get; set; }
        /// <summary>
        /// 余额单价
        /// </summary>
        [Description("余额单价")]
        public decimal Price { get; set; }
        /// <summary>
        /// 余额本币
        /// </summary>
        [Description("余额本币")]
        public decimal Total { get; set; }

        /// <summary>
        /// 余额原币
        /// </summary>
        [Description("余额原币")]
        public decimal TotalY { get; set; }

        /// <summary>
        /// 借方金额本币
        /// </summary>
        [Description("借方金额本币")]
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 借方金额原币
        /// </summary>
        [Description("借方金额原币")]
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 贷方金额本币
        /// </summary>
        [Description("贷方金额本币")]
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 贷方金额原币
        /// </summary>
        [Description("贷方金额原币")]
        public decimal LoanTotalY { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        [Description("方向")]
        public int Direction { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        [Description("往来单位")]
        public string bfullname { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        [Description("部门")]
        public string dfullname { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        [Description("职员")]
        public string efullname { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        [Description("商品")]
        public string pfullname { get; set; }

        /// <summary>
        /// 币种Name
        /// </summary>
        [Description("币种")]
        public string Cidfullname { get; set; }

        /// <summary>
        /// 批量打印: the id of the printed account (or auxiliary group) the row belongs to
        /// </summary>
        public string BacthPrintId { get; set; }
    }



}
