using System;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 凭证分配Ac_Bill_Voucher_Distribution_Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Voucher_Distribution_Dto
	{
		public long Id { get; set; }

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
		/// Total copies the Db type's amount unchecked, so any value set on the screen reaches the
		/// Db type as it is.
		/// </summary>
		public decimal Total { get; set; }
	}
}
