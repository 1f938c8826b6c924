using System;

namespace Ac.Model.Cashier.Report
{
	/// <summary>
	/// 银行出纳日记账连接凭证列表实体类
	/// </summary>
	[Serializable]
	public class CashierJournalJoinVoucherListDto
	{
        /// <summary>
        /// 账套ID
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 字号
        /// </summary>
        public string VoucherNoStr { get; set; }

        /// <summary>
        /// 往来单位id
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 职员id
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 账套的科目名称
        /// </summary>
        public string Afullname { get; set; }

        /// <summary>
        /// 本币借方原币金额
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 本币贷方
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 凭证Id
        /// </summary>
        public long VoucherId { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string Bfullname { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string Dfullname { get; set; }

        /// <summary>
        /// 职员名称
        /// </summary>
        public string Efullname { get; set; }

        /// <summary>
        /// 币种id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 另一科目是否银行的账套科目 1是  0否
        /// </summary>
        public int IsJoinJournal { get; set; }

    }
}
