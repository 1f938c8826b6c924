using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 凭证汇总列表查询
    /// </summary>
    [Serializable]
	public class VoucherSummaryListQueryParams
    {
		/// <summary>
		/// 账套Id
		/// </summary>
		public int Sid { get; set; }

		/// <summary>
		/// 开始时间
		/// </summary>
		public DateTime BillDateStart { get; set; }

		/// <summary>
		/// 结束时间
		/// </summary>
		public DateTime BillDateEnd { get; set; }

		/// <summary>
		/// 科目编号开始
		/// </summary>
		public string UserCodeStart { get; set; }

		/// <summary>
		/// 科目编号结束
		/// </summary>
		public string UserCodeEnd { get; set; }

		/// <summary>
		/// 科目类型
		/// </summary>
		public BasAccountType AccountType { get; set; }

		/// <summary>
		/// 科目级
		/// </summary>
		public int ATypeGradeStart { get; set; }

		/// <summary>
		/// 科目级
		/// </summary>
		public int ATypeGradeEnd { get; set; }

        /// <summary>
        /// 对方科目id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 是否显示末级科目
        /// </summary>
        public bool DisplayEndLevelAccount { get; set; }

		/// <summary>
		/// 包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }

		/// <summary>
		/// 包含反结转凭证
		/// </summary>
		public bool IncludingProfitVoucher { get; set; }

		/// <summary>
		/// 只看有发生额的科目
		/// </summary>
		public bool ShowAccountsWithTotalData { get; set; }
	}
}
