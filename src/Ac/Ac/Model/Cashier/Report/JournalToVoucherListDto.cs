using System;

namespace Ac.Model.Cashier.Report
{
	/// <summary>
	/// 日记账生成凭证列表查询实体类
	/// </summary>
	[Serializable]
	public class JournalToVoucherListDto
	{
		/// <summary>
		/// 银行出纳日记账ID
		/// </summary>
		public long JournalId { get; set; }

		/// <summary>
		/// 业务日期
		/// </summary>
		public DateTime BusinessDate { get; set; }

		/// <summary>
		/// 字号（单据编号）
		/// </summary>
		public string TypeNo { get; set; }

		/// <summary>
		/// 是否已生成凭证   1是   0否
		/// </summary>
		public int IsUsingVoucher 
		{
			// Computed only from TypeNo, so it is never sent back in and any nonempty voucher
			// number counts as generated.
			get 
			{
				// An empty or null TypeNo yields 0, which a filter on 1 would treat as not yet
				// turned into a voucher.
				return !string.IsNullOrEmpty(TypeNo) ? 1 : 0 ;
			}
		} 


		/// <summary>
		/// 往来单位UserCode
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 往来单位GoodName
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// 创建人
		/// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreateName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
		/// (账套内)往来单位id
		/// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// (账套内)部门id
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// (账套内)职员id
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// (账套内)科目id
        /// </summary>
        public int Aid { get; set; }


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

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 账套的往来单位名称
        /// </summary>
        public string Bfullname { get; set; }

        /// <summary>
        /// 账套的部门名称
        /// </summary>
        public string Dfullname { get; set; }

        /// <summary>
        /// 账套的职员名称
        /// </summary>
        public string Efullname { get; set; }
        /// <summary>
        /// 账套的科目名称
        /// </summary>
        public string Afullname { get; set; }

        /// <summary>
        /// 币种Id
        /// </summary>
        public int Cid { get; set; }

		/// <summary>
		/// 汇率
		/// </summary>
		public decimal Rate { get; set; }
	}
}
