using System;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// One business bill row in the batch voucher screen; VoucherId and TypeNo only mean something
    /// once IsImportVoucher is true.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 批量生成凭证 业务（单据凭证）列表实体类
    /// </summary>
    public class BusinessBillVoucherImportBatchHeadDto
    {
        /// <summary>
        /// 数据ID（BillNumberId单据ID）
        /// </summary>
        public long BillNumberId { get; set; }

		/// <summary>
		/// 已生成凭证 true or false
		/// </summary>
		public bool IsImportVoucher { get; set; }

		/// <summary>
		/// 财务已审
		/// </summary>
		public bool IsFinanceReview { get; set; }

		/// <summary>
		/// 凭证ID
		/// </summary>
		public long VoucherId { get; set; }

        /// <summary>
        /// 字号（单据编号）
        /// </summary>
        public string TypeNo { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }

		/// <summary>
		/// 往来单位ID
		/// </summary>
		public int BID { get; set; }

		/// <summary>
		/// 往来单位名称
		/// </summary>
		public string BFullName { get; set; }

		/// <summary>
		/// 经手商ID
		/// </summary>
		public int DealBID { get; set; }

		/// <summary>
		/// 经手商名称
		/// </summary>
		public string DealFullName { get; set; }

		/// <summary>
		/// 职员ID
		/// </summary>
		public int EID { get; set; }

		/// <summary>
		/// 职员名称
		/// </summary>
		public string EFullName { get; set; }

		/// <summary>
		/// 部门ID
		/// </summary>
		public int DID { get; set; }

		/// <summary>
		/// 部门名称
		/// </summary>
		public string DFullName { get; set; }

		/// <summary>
		/// 摘要
		/// </summary>
		public string Explain { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// 总数
		/// </summary>
		public decimal TotalMoney { get; set; }
	}
}
