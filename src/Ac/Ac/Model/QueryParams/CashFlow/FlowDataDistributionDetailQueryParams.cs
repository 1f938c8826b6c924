using System;

namespace Ac.Model.QueryParams.CashFlow
{
	/// <summary>
	/// 现金流量分配情况（明细）
	/// </summary>
	[Serializable]
	public class FlowDataDistributionDetailQueryParams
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
		/// 现金流量科目ids（使用；分割）
		/// </summary>
		public string ATypeId { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public long ProjectId { get; set; }
        
		/// <summary>
		/// 1:大于 2:等于 3:小于
		/// </summary>
		public int Type { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNoStart { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNoEnd { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string DetailComment { get; set; }

        /// <summary>
        /// 制单人ids
        /// </summary>
        public int[] CreateIds { get; set; }

        /// <summary>
        /// 是否完整显示凭证分录
        /// </summary>
        public bool IsShowAllVoucherLine { get; set; }
	}
}
