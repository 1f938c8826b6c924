using System;
using Ac.Model.Enum.Bill;
using SqlSugar;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// Flat row for the voucher list. Each row joins index columns to one entry line, so a voucher
    /// with several lines shows up as several rows.
    /// </summary>
    public class VoucherListDto
    {
        public long Id { get; set; }

        /// <summary>
        /// This is the account set Id. sFullName names the customer.
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string sFullName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 凭证年
        /// </summary>

        public short FYear { get; set; }

        /// <summary>
        /// 凭证月
        /// </summary>
        public byte FMonth { get; set; }

        /// <summary>
        /// 期间
        /// </summary>
        public string PeriodStr { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public string VoucherNoStr { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证字
        /// </summary>
        public BillVoucherType Type { get; set; }

        /// <summary>
        /// 附件数
        /// </summary>
        public int AttachCount { get; set; }
        /// <summary>
        /// 附件
        /// </summary>
        public string AttachCountStr{ get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public int BillState { get; set; }

        /// <summary>
        /// 作废状态
        /// </summary>
        public int DiscardState { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        public int RedState { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int ReviewedState { get; set; }

        /// <summary>
        /// 签字状态
        /// </summary>
        public int SignState { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }

        /// <summary>
        /// 审错人
        /// </summary>
        public int ErrorId { get; set; }

        /// <summary>
        /// 作废人
        /// </summary>
        public int DiscardId { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 红冲人
        /// </summary>
        public int RedId { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int ReviewedId { get; set; }

        /// <summary>
        /// 签字人
        /// </summary>
        public int SignId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string CreateName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyName { get; set; }

        /// <summary>
        /// 审错人
        /// </summary>
        public string ErrorName { get; set; }

        /// <summary>
        /// 作废人
        /// </summary>
        public string DiscardName { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// 红冲人
        /// </summary>
        public string RedName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string ReviewedName { get; set; }

        /// <summary>
        /// 签字人
        /// </summary>
        public string SignName { get; set; }


        /// <summary>
        /// 审错时间
        /// </summary>
        public DateTime? ErrorDate { get; set; }

        /// <summary>
        /// 作废时间
        /// </summary>
        public DateTime? DiscardDate { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime? BookDate { get; set; }

        /// <summary>
        /// 红冲时间
        /// </summary>
        public DateTime? RedDate { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? ReviewedDate { get; set; }

        /// <summary>
        /// 签字时间
        /// </summary>
        public DateTime? SignDate { get; set; }


        /// <summary>
        /// Source type copied from the voucher index. The index entity lists the values 00, 01, 02
        /// and 11.
        /// </summary>
        public byte SourceType { get; set; }

        //科目
        public int Aid { get; set; }

        /// <summary>
        /// Full name of the account on this line, taken alongside Aid.
        /// </summary>
        public string afullname { get; set; }

        /// <summary>
        /// Account code of the account on this line.
        /// </summary>
        public string ausercode { get; set; }

        //往来单位
        public int Bid { get; set; }

        //部门
        public int Did { get; set; }

        //个人
        public int Eid { get; set; }

        //仓库
        public int Kid { get; set; }

        //品牌
        public int Brid { get; set; }

        //项目
        public int PrId { get; set; }

        //商品
        public int Pid { get; set; }

        //币种
        public int Cid { get; set; }

        //汇率
        public decimal Rate { get; set; }

        //单位
        public int UnitId { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal JTotal { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal DTotal { get; set; }

        /// <summary>
        /// 原币借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 原币贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string DetailsComment { get; set; }


        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string bfullname { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string dfullname { get; set; }

        /// <summary>
        /// 个人名称
        /// </summary>
        public string efullname { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string prfullname { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string pfullname { get; set; }


        /// <summary>
        /// Display text for the bill, filled in by the list query.
        /// </summary>
        public string BillInfo { get; set; }

    }
}
