using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 多栏总账查询参数
	/// </summary>
	[Serializable]
	public class MultiColumnLedgerQueryParams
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
		/// 科目ID
		/// </summary>
		public int Aid { get; set; }

		/// <summary>
		/// 是否区分方向
		/// </summary>
		public bool Direction { get; set; }

		/// <summary>
		/// 是否按科目账簿级次显示
		/// </summary>
		public bool IsParent { get; set; }

		/// <summary>
		/// This is the accounting period ID, as in the other ledger query params. It is separate
		/// from the bill date range. Unlike most of these classes, only one account is queried
		/// here, by Aid, rather than a code range. AuxiliaryType uses its own numbering, which
		/// differs from the AuxiliaryType list in the summary query params. DisplayReverseAmount is
		/// meaningful only with book format 9.
		/// </summary>
		public int Cid { get; set; }

		/// <summary>
		/// 选择查询科目类型 2-客户 3-供应商 4-职员 5-部门 6-商品
		/// </summary>
		public int AuxiliaryType { get; set; }

		/// <summary>
		/// 账本格式 
		/// 0-三栏式、1-余额式、2-数量式、3-外币式、4-银行存款余额式
		/// 5-分类账、6-专栏账、7-专项成本明细账、8-专项成本账、9-算量
		/// </summary>
		public BookFormat BookFormats { get; set; }

		/// <summary>
		/// 是否包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }

		/// <summary>
		/// 是否显示年初值栏
		/// </summary>
		public bool DisplayInitTotal { get; set; }

		/// <summary>
		/// 是否只显示有期初及发生额的科目账
		/// </summary>
		public bool ShowAccountsWithTotalData { get; set; }

		/// <summary>
		/// 9-算量专用<br/>
		/// 是否显示红蓝
		/// </summary>
		public bool DisplayReverseAmount { get; set; }
	}
}
