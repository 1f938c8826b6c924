using System;
using System.Collections.Generic;
using Models;
namespace Ac.Model.System.Manage.Finance
{
	/// <summary>
	/// Single-account counterpart of FinanceInitSaveDto. Main holds one account rather than a list;
	/// Details holds its auxiliary lines.
	/// </summary>
	[Serializable]
	public class FinanceInitSaveItemsDto
	{
		/// <summary>
		/// 账套ID
		/// </summary>
		public int Sid { get; set; }
		/// <summary>
		/// 会计期间ID
		/// </summary>
		public int Cid { get; set; }
		/// <summary>
		/// 核算科目及期初值实体
		/// </summary>
		public Ac_Bas_Finance_Init_Dto Main { get; set; }
		/// <summary>
		/// 明细实体
		/// </summary>
		public List<Ac_Bas_Finance_Init_Item_Dto> Details { get; set; }
	}
}
