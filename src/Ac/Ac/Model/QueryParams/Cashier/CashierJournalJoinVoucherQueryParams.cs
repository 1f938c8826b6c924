using System;

namespace Ac.Model.QueryParams.Cashier
{
	/// <summary>
	/// 银行出纳日记账记录连接原始凭证查询条件
	/// </summary>
	[Serializable]
	public class CashierJournalJoinVoucherQueryParams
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
		/// 关联状态 0 未关联  1 已关联
		/// </summary>
		public int VoucherState { get; set; }

		/// <summary>
		/// 科目Id
		/// </summary>
		public long Caid { get; set; }

		/// <summary>
		/// 是否携带已经关联凭证的日记账数据
		/// 只有在  关联状态 0 未关联  1 已关联  性质下
		/// 此条件才生效
		/// true 携带  false 否
		/// </summary>
		public bool ContainJournal { get; set; }
	}
}
