using System;
namespace Ac.Model.System
{
	/// <summary>
	/// 系统设置
	/// </summary>
	[Serializable]
	public class Ac_Sys_Finacial_Setting
	{
		#region 科目管理
		/// <summary>
		/// 科目级数
		/// </summary>
		public int AccountLevel { get; set; }
		/// <summary>
		/// 科目编号级次长度1
		/// </summary>
		public int NumberLength1 { get; set; }
		/// <summary>
		/// 科目编号级次长度2
		/// </summary>
		public int NumberLength2 { get; set; }
		/// <summary>
		/// 科目编号级次长度3
		/// </summary>
		public int NumberLength3 { get; set; }
		/// <summary>
		/// 科目编号级次长度4
		/// </summary>
		public int NumberLength4 { get; set; }
		/// <summary>
		/// 科目编号级次长度5
		/// </summary>
		public int NumberLength5 { get; set; }
		/// <summary>
		/// 科目编号级次长度6
		/// </summary>
		public int NumberLength6 { get; set; }
		/// <summary>
		/// 科目编号级次长度7
		/// </summary>
		public int NumberLength7 { get; set; }
		/// <summary>
		/// 科目编号级次长度8
		/// </summary>
		public int NumberLength8 { get; set; }
		/// <summary>
		/// 科目编号级次长度9
		/// </summary>
		public int NumberLength9 { get; set; }
		/// <summary>
		/// 银行账<br/>
		/// 0-禁止负债、1-禁止借方、2-禁止贷方、3-允许；
		/// </summary>
		public int BankWarning { get; set; }
		/// <summary>
		/// 往来余额<br/>
		/// 0-允许负债、1-允许借方、2-允许贷方、3-允许；
		/// </summary>
		public int BtypeWarning { get; set; }
		#endregion 科目管理

		#region 账簿生成设置
		/// <summary>
		/// 项目核算分录生成凭证时按业务类型合并分录<br/>
		/// false-不合并； true-合并
		/// </summary>
		public bool ProjectVoucherCreateIsMerge { get; set; }
		/// <summary>
		/// 生成的科目分录是否合并启用条件1<br/>
		/// false-不合并； true-合并
		/// </summary>
		public bool VoucherCreateMergeConfig1 { get; set; }
		/// <summary>
		/// 生成的科目分录是否合并启用条件2<br/>
		/// false-不合并； true-合并
		/// </summary>
		public bool VoucherCreateMergeConfig2 { get; set; }
		#endregion

		#region 凭证管理
		/// <summary>
		/// 凭证日期<br/>
		/// 0- 启用期初值、1- 启用期间的第一天、2- 当前操作日期；
		/// </summary>
		public int VoucherDate { get; set; }
		/// <summary>
		/// 凭证号自动排序规则<br/>
		/// 0- 按月顺序编号、1- 按年顺序编号；
		/// </summary>
		public int VoucherNoRule { get; set; }
		/// <summary>
		/// 凭证修改后是否改变凭证号<br/>
		/// false-允许改变、true-禁止改变；
		/// </summary>
		public bool AllowModifiedVoucherNo { get; set; }
		/// <summary>
		/// 凭证号删除后是否自动补充<br/>
		/// false-禁止自动补充、true-允许自动补充；
		/// </summary>
		public bool VoucherNoAtuoSupplement { get; set; }
		/// <summary>
		/// 记住原凭证日期<br/>
		/// false-不记住、true-记住；
		/// </summary>
		public bool VoucherAddrememberDate { get; set; }
		/// <summary>
		/// 审核前是否签字<br/>
		/// false-允许不签字、true-禁止不签字；
		/// </summary>
		public bool VoucherBeforeAudit { get; set; }
		/// <summary>
		/// 付款签字后分录金额不允许修改<br/>
		/// false-允许修改、true-禁止修改；
		/// </summary>
		public bool PaymentSign { get; set; }
		/// <summary>
		/// 自制凭证自动记账<br/>
		/// false-不自动、true-自动；
		/// </summary>
		public bool AutoAccountingVoucher { get; set; }
		#endregion

		#region 单据管理
		/// <summary>
		/// 允许修改关联业务单据<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowModifiedBill { get; set; }
		/// <summary>
		/// 允许新增其它单据标识<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowCreateId { get; set; }
		/// <summary>
		/// 允许修改非本人单据<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowModifieOtherId { get; set; }
		/// <summary>
		/// 允许修改关联凭证<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowModifiedVoucher { get; set; }
		/// <summary>
		/// 限制核算项目的单据<br/>
		/// 0-仅修改已删除项目、1-全部禁止修改、2-不禁止修改；
		/// </summary>
		public int SpecifyProject { get; set; }
		/// <summary>
		/// 单据凭证自动加上摘要<br/>
		/// false-不加摘要、true-加摘要；
		/// </summary>
		public bool VoucherAutoComment { get; set; }
		/// <summary>
		/// 录入科目对应往来单位编号<br/>
		/// false-不录入、true-录入；
		/// </summary>
		public bool VoucherShowAccountUserCode { get; set; }
		/// <summary>
		/// 退货类单据金额负数显示<br/>
		/// false-正数、true-负数；
		/// </summary>
		public bool NegativeDisplayOfReturnType { get; set; }
		/// <summary>
		/// 仅收方向为借方时销项生成凭证<br/>
		/// false-默认方向生成、true-相同方向生成；
		/// </summary>
		public bool SameDirection { get; set; }
		#endregion

		#region 固定资产设置
		/// <summary>
		/// 使用固定资产<br/>
		/// false-不使用、true-使用；
		/// </summary>
		public bool UseAsset { get; set; }
		/// <summary>
		/// 允许修改折旧凭证<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowModifiedAssetVoucher { get; set; }
		/// <summary>
		/// 设置折旧分配科目往来、部门、职员核算<br/>
		/// false-不设置、true-设置；
		/// </summary>
		public bool DepreciationVerification { get; set; }
		/// <summary>
		/// 审核时检查当前会计期间的折旧凭证<br/>
		/// false-不检查、true-检查；
		/// </summary>
		public bool VerifyCurrentPeriodAssetVoucher { get; set; }
		/// <summary>
		/// 录入时需检查单据日期在启用期间内<br/>
		/// false-不检查、true-检查；
		/// </summary>
		public bool VerifyEntryBillDate { get; set; }
		#endregion

		#region 出纳设置
		/// <summary>
		/// 使用出纳功能<br/>
		/// false-不使用、true-使用；
		/// </summary>
		public bool UseCashier { get; set; }
		/// <summary>
		/// 审核或确认付款等业务凭证自动登记往来日记账<br/>
		/// false-不自动、true-自动；
		/// </summary>
		public bool VoucherAutoDiary { get; set; }
		/// <summary>
		/// 反签字删除出纳日记账<br/>
		/// false-不删除、true-删除；
		/// </summary>
		public bool VoucherCancelSignDeleteCashierDiary { get; set; }
		/// <summary>
		/// 删除凭证删除出纳日记账<br/>
		/// false-不删除、true-删除；
		/// </summary>
		public bool VoucherDeleteCashierDiary { get; set; }
		/// <summary>
		/// 允许修改业务单据中自动生成的出纳日记账<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowModifiedBillDiary { get; set; }
		/// <summary>
		/// 允许修改凭证中自动生成的出纳日记账<br/>
		/// false-不允许、true-允许；
		/// </summary>
		public bool AllowModifiedVoucherDiary { get; set; }
		#endregion
	}
}
