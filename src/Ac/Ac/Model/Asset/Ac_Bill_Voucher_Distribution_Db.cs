using System;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 凭证分配Ac_Bill_Voucher_Distribution_Db
    /// </summary>
    [SqlSugar.SugarTable("Ac_Bill_Voucher_Distribution")]
    [Serializable]
	public class Ac_Bill_Voucher_Distribution_Db:BaseDb
	{
		/// <summary>
		/// 登录员工Id
		/// </summary>
		public long EId { get; set; }

	    /// <summary>
	    /// 创建时间
	    /// </summary>
	    public DateTime CreateDate { get; set; }

		/// <summary>
		/// 凭证编号
		/// </summary>
		public long VoucherId { get; set; }

		/// <summary>
		/// 项目Id
		/// </summary>
		public long ProjectId { get; set; }

		/// <summary>
		/// Total is the amount of this voucher given to ProjectId; no range or sign check is made
		/// here.
		/// </summary>
		public decimal Total { get; set; }
	}
}
