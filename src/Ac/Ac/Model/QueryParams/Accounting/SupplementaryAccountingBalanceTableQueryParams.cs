using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 辅助核算余额表查询参数
	/// </summary>
	[Serializable]
	public class SupplementaryAccountingBalanceTableQueryParams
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
		/// 科目级数-起始
		/// </summary>
		public int ATypeGradeStart { get; set; }
		/// <summary>
		/// 科目级数-截止
		/// </summary>
		public int ATypeGradeEnd { get; set; }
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
		/// 账簿金额取值方式
		/// 0-原币取值、1-本位币取值
		/// </summary>
		public bool AmountDisplayMode { get; set; }
		/// <summary>
		/// 是否显示末级科目
		/// </summary>
		public bool DisplayEndLevelAccount { get; set; }
		/// <summary>
		/// 是否包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }
		/// <summary>
		/// 是否只显示有发生额的科目账
		/// </summary>
		public bool ShowAccountsWithoutData { get; set; }
		/// <summary>
		/// 是否只显示有期初及发生额的科目账
		/// </summary>
		public bool ShowAccountsWithTotalData { get; set; }
		/// <summary>
		/// 是否包含结转损益凭证
		/// </summary>
		public bool IncludingProfitVoucher { get; set; }

		/// <summary>
		/// 往来单位辅助核算标识
		/// </summary>
		public bool CheckBtype { get; set; }
		/// <summary>
		/// 部门辅助核算标识
		/// </summary>
		public bool CheckDepartment { get; set; }
		/// <summary>
		/// 职员辅助核算标识
		/// </summary>
		public bool CheckEmployee { get; set; }
		/// <summary>
		/// 品牌辅助核算标识
		/// </summary>
		public bool CheckBrand { get; set; }
		/// <summary>
		/// 项目辅助核算标识
		/// </summary>
		public bool CheckProject { get; set; }
		/// <summary>
		/// 往来类型辅助核算标识
		/// </summary>
		public bool CheckStype { get; set; }
		/// <summary>
		/// 商品辅助核算标识
		/// </summary>
		public bool CheckPtype { get; set; }


		#region 辅助核算ID链集合

		/// <summary>
		/// 往来单位辅助核算ID链集合
		/// </summary>
		public string IdBtype { get; set; }
		/// <summary>
		/// 部门辅助核算ID链集合
		/// </summary>
		public string IdDepartment { get; set; }
		/// <summary>
		/// 职员辅助核算ID链集合
		/// </summary>
		public string IdEmployee { get; set; }
		/// <summary>
		/// 品牌辅助核算ID链集合
		/// </summary>
		public string IdBrand { get; set; }
		/// <summary>
		/// 项目辅助核算ID链集合
		/// </summary>
		public string IdProject { get; set; }
		/// <summary>
		/// 往来类型辅助核算ID链集合
		/// </summary>
		public string IdStype { get; set; }
		/// <summary>
		/// 商品辅助核算ID链集合
		/// </summary>
		public string IdPtype { get; set; }

		#endregion 辅助核算ID链集合
	}
}
