using System;
namespace Ac.Model.System.Manage.Finance
{
	/// <summary>
	/// 往来单位期初值总计实体
	/// </summary>
	[Serializable]
	public class FinanceTotalParams
	{
		/// <summary>
		/// Account set and period that the totals are computed for.
		/// </summary>
		public int Sid { get; set; }
		public int Cid { get; set; }
	}
	/// <summary>
	/// Totals are grouped as receivable, advance received, payable, advance paid and processing
	/// fees. Each has a base amount and a foreign currency twin ending in Y, and both must be
	/// filled for every group.
	/// </summary>
	public class FinanceTotalDto
	{
		/// <summary>
		/// 应收账款
		/// </summary>
		public decimal ArTotal { get; set; }
		/// <summary>
		/// 应收账款（外币）
		/// </summary>
		public decimal ArTotalY { get; set; }
		/// <summary>
		/// 预收账款
		/// </summary>
		public decimal PreARTotal { get; set; }
		/// <summary>
		/// 预收账款（外币）
		/// </summary>
		public decimal PreARTotalY { get; set; }
		/// <summary>
		/// 应付账款
		/// </summary>
		public decimal APTotal { get; set; }
		/// <summary>
		/// 应付账款（外币）
		/// </summary>
		public decimal APTotalY { get; set; }
		/// <summary>
		/// 预付账款 
		/// </summary>
		public decimal PreAPTotal { get; set; }
		/// <summary>
		/// 预付账款（外币）
		/// </summary>
		public decimal PreAPTotalY { get; set; }
		/// <summary>
		/// 加工费用
		/// </summary>
		public decimal APjgTotal { get; set; }
		/// <summary>
		/// 加工费用（外币）
		/// </summary>
		public decimal APjgTotalY { get; set; }
	}
}
