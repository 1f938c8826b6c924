using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 明细账查询参数
	/// </summary>
	[Serializable]
	public class SubsidiaryLedgerListQueryParams : PageParamsDto
	{
		/// <summary>
		/// 会计账套ID
		/// </summary>
		public int Sid { get; set; }
		/// <summary>
		/// 制单日期-起始
		/// </summary>
		public DateTime BillDateStart { get; set; }
		/// <summary>
		/// 制单日期-截止
		/// </summary>
		public DateTime BillDateEnd { get; set; }
		/// <summary>
		/// 科目编号-起始
		/// </summary>
		public string UserCodeStart { get; set; }
		/// <summary>
		/// 科目编号-截止
		/// </summary>
		public string UserCodeEnd { get; set; }
		/// <summary>
		/// 科目ID
		/// </summary>
		public int Aid { get; set; }
		/// <summary>
		/// 会计区间ID
		/// </summary>
		public int Cid { get; set; }
		/// <summary>
		/// 账本格式
		/// 0-三栏式、1-余额式、2-数量式、3-外币式、4-银行存款余额式
		/// 5-分类账、6-专栏账、7-专项成本明细账、8-专项成本账、9-算量
		/// </summary>
		public BookFormat BookFormats { get; set; }
		/// <summary>
		/// 是否显示对方科目
		/// </summary>
		public bool DisplayOppositeAccount { get; set; }

		/// <summary>
		/// 是否显示辅助核算
		/// </summary>
		public bool DisplaySupplementary { get; set; }

		/// <summary>
		/// 账簿金额取值方式
		/// 0-原币取值、1-本位币取值
		/// </summary>
		public int AmountDisplayMode { get; set; }
		/// <summary>
		/// 是否包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }
		/// <summary>
		/// 是否只显示有发生额的明细账
		/// </summary>
		public bool ShowAccountsWithoutData { get; set; }
		/// <summary>
		/// 辅助核算筛选关键字
		/// </summary>
		public string AFullName { get; set; }
		/// <summary>
		/// 往来单位
		/// </summary>
		public string IdBtype { get; set; }
		/// <summary>
		/// 部门
		/// </summary>
		public string IdDepartment { get; set; }
		/// <summary>
		/// 监管户
		/// </summary>
		public string IdEmployee { get; set; }
		/// <summary>
		/// 商品
		/// </summary>
		public string IdPtype { get; set; }
		/// <summary>
		/// 按辅助核算分组: the ledger of one account's auxiliary group (the print sends its
		/// items as Aid_Bid_Did_Eid_Pid)
		/// </summary>
		public bool IsGroupBySupplementary { get; set; }
		/// <summary>
		/// 辅助核算分组的往来单位、部门、职员、商品
		/// </summary>
		public int Bid { get; set; }
		public int Did { get; set; }
		public int Eid { get; set; }
		public int Pid { get; set; }
	}
}
