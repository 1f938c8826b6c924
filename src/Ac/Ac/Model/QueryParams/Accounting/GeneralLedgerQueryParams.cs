using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 总账查询参数
	/// </summary>
	[Serializable]
	public class GeneralLedgerQueryParams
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
		/// 与科目级数-起始/截止的使用进行隔离
		/// 单个科目查询参数
		/// </summary>
		public string SingleAtypeUserCode { get; set; }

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
		/// 账簿金额取值方式<br/>
		/// false-原币取值、true-本位币取值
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
		/// 账页格式
		/// 0-账页格式 1-科目账簿级次
		/// </summary>
		public int AccountDisplayMode { get; set; } = 1;

		/// <summary>
		/// 是否只显示有发生额的科目账
		/// </summary>
		public bool ShowAccountsWithoutData { get; set; }

		/// <summary>
		/// 是否只显示有期初及发生额的科目账
		/// </summary>
		public bool ShowAccountsWithTotalData { get; set; }
	}
}
