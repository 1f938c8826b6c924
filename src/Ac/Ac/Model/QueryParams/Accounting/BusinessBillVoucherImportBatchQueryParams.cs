using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 批量生成凭证查询实体类
    /// </summary>
    [Serializable]
    public class BusinessBillVoucherImportBatchQueryParams : PageParamsDto
	{
		/// <summary>
		/// 单据类型（多个以“,”拼接）
		/// </summary>
		public string BillTypes { get; set; }

		/// <summary>
		/// 往来单位Id（多个以“,”拼接）
		/// </summary>
		public string Bids { get; set; } = string.Empty;

		/// <summary>
		/// 经手人Id（多个以“,”拼接）
		/// </summary>
		public string BsettlementIds { get; set; } = string.Empty;

		/// <summary>
		/// 职员Id（多个以“,”拼接）
		/// </summary>
		public string Eids { get; set; } = string.Empty;

		/// <summary>
		/// 部门Id（多个以“,”拼接）
		/// </summary>
		public string Dids { get; set; } = string.Empty;

		/// <summary>
		/// 摘要
		/// </summary>
		public string Explain { get; set; } = string.Empty;

		/// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set; } = string.Empty;

		/// <summary>
		/// 账套Ids
		/// </summary>
		public int[] Sid { get; set; }

        /// <summary>
        /// 业务开始日期
        /// </summary>
        public string BillDateStart { get; set; }

        /// <summary>
        /// 业务结束日期
        /// </summary>
        public string BillDateEnd { get; set; }

        /// <summary>
        /// 是否已生成凭证
        /// </summary>
        public int IsImportVoucher { get; set; }

		/// <summary>
		/// 是否已经财审
		/// </summary>
		public int IsFinanceReview { get; set; }

		/// <summary>
		/// 排序条件   0默认正序 1倒序
		/// </summary>
		public int SortCondition { get; set; }
	}
}
