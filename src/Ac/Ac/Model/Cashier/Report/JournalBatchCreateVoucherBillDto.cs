using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 银行出纳日记账批量生成凭证查询条件
    /// </summary>
    public class JournalBatchCreateVoucherBillDto
    {
		/// <summary>
		/// 日记账Id
		/// </summary>
		public long Caid { get; set; }

		/// <summary>
		/// 贷方
		/// </summary>
		public int CnAid { get; set; }

		/// <summary>
		/// 往来单位数据标识
		/// </summary>
		public bool CnCheckBtype { get; set; }

		/// <summary>
		/// 部门数据标识
		/// </summary>
		public bool CnCheckDepartment { get; set; }

		/// <summary>
		/// 职员数据标识
		/// </summary>
		public bool CnCheckEmployee { get; set; }

		/// <summary>
		/// 借方
		/// </summary>
		public int DfAid { get; set; }

		/// <summary>
		/// 往来单位数据标识
		/// </summary>
		public bool DfCheckBtype { get; set; }

		/// <summary>
		/// 部门数据标识
		/// </summary>
		public bool DfCheckDepartment { get; set; }

		/// <summary>
		/// 职员数据标识
		/// </summary>
		public bool DfCheckEmployee { get; set; }

		/// <summary>
		/// 借方科目外币
		/// </summary>
		public int DfValidCid { get; set; }


		/// <summary>
		/// 银行出纳日记账Id
		/// </summary>
		public long JournalId { get; set; }

        /// <summary>
        /// 币种Id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 职员Id
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 本币借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 本币贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 原币借方金额
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 原币贷方金额
        /// </summary>
        public decimal LoanTotalY { get; set; }

        /// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
	}
}
