using System;

namespace Ac.Model.QueryParams.Cashier
{
	/// <summary>
	/// 银行出纳日记账查询条件
	/// </summary>
	[Serializable]
	public class JournalToVoucherListQueryParams
	{
		/// <summary>
		/// 账套id
		/// </summary>
		public int Sid { get; set; }

		/// <summary>
		/// 开始时间
		/// </summary>
		public DateTime DateStart { get; set; }

		/// <summary>
		/// 结束时间
		/// </summary>
		public DateTime DateEnd { get; set; }

		/// <summary>
		/// 科目ids
		/// </summary>
		public long[] Caid { get; set; }

        /// <summary>
		/// 币种Id
		/// </summary>
		public int Cid { get; set; }

		/// <summary>
		/// 摘要
		/// </summary>
		public string Remark { get; set; }

		/// <summary>
		/// 说明
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// 是否生成凭证
		/// <para>空：默认全部</para>
		/// <para>1：已生成凭证</para>
		/// <para>2：未生成凭证</para>
		/// </summary>
		public int IsUsingVoucher { get; set; }

	}
}
