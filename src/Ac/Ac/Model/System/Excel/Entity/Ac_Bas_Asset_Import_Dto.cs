using System;
using Ac.Model.Attr;
namespace Ac.Model.System.Excel.Entity
{
	/// <summary>
	/// Spreadsheet row for importing fixed assets. Each property is bound to a sheet header by its
	/// Column caption, so renaming a caption breaks matching against existing templates. Every
	/// value, including dates, rates, months, amounts and quantities, is read as text and defaults
	/// to empty. Blank cells therefore arrive as empty strings, never null, and numeric or date
	/// parsing and validation must happen after reading. Related records such as class, department,
	/// change type, state and the various accounts are referenced by user code, not by ID. Error
	/// rows reuse the Code, Message and IsErrorRow fields inherited from ImportExportBase.
	/// </summary>
	[Serializable]
	public class Ac_Bas_Asset_Import_Dto : ImportExportBase
	{
		/// <summary>
		/// 固定资产编号
		/// </summary>
		[Column("资产编号", TextAlign.Left)]
		public string UserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产名称
		/// </summary>
		[Column("资产名称", TextAlign.Left)]
		public string FullName { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产存放地点
		/// </summary>
		[Column("存放地点", TextAlign.Left)]
		public string Location { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产入账日期
		/// </summary>
		[Column("入账日期", TextAlign.Left)]
		public string PostingDate { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产类型编号
		/// </summary>
		[Column("资产类别编号", TextAlign.Left)]
		public string ClassUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产规格型号
		/// </summary>
		[Column("规格型号", TextAlign.Left)]
		public string Standards { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产使用人
		/// </summary>
		[Column("使用人", TextAlign.Left)]
		public string UserName { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产使用部门编号
		/// </summary>
		[Column("使用部门编号", TextAlign.Left)]
		public string DUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产折旧方法
		/// </summary>
		[Column("折旧方法", TextAlign.Left)]
		public string DepreciationType { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产预计残值率
		/// </summary>
		[Column("预计净残值率(%)", TextAlign.Left)]
		public string ResidualsRate { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产预计使用月份
		/// </summary>
		[Column("预计使用月份", TextAlign.Left)]
		public string UsageMonth { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产初始已计提月份
		/// </summary>
		[Column("初始已计提月份", TextAlign.Left)]
		public string IniComputeMonth { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产变动方式编号
		/// </summary>
		[Column("变动方式编号", TextAlign.Left)]
		public string ChangeTypeUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产使用状况编号
		/// </summary>
		[Column("使用状况编号", TextAlign.Left)]
		public string StateUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产初始值
		/// </summary>
		[Column("入账原值", TextAlign.Left)]
		public string OriginalTotal { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产初始已折旧金额
		/// </summary>
		[Column("初始已折旧金额", TextAlign.Left)]
		public string IniDepreciationTotal { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产初始减值准备
		/// </summary>
		[Column("初始减值准备", TextAlign.Left)]
		public string IniImpairmentProvision { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产进项税额 
		/// </summary>
		[Column("进项税额", TextAlign.Left)]
		public string InputTax { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产计量单位 
		/// </summary>
		[Column("计量单位", TextAlign.Left)]
		public string Unit { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产数量
		/// </summary>
		[Column("资产数量", TextAlign.Left)]
		public string AssetsQty { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产预计工作总量
		/// </summary>
		[Column("预计工作总量", TextAlign.Left)]
		public string ExpectWorkload { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产初始已提工作量
		/// </summary>
		[Column("初始已提工作量", TextAlign.Left)]
		public string IniExpectWorkload { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产工作量计量单位
		/// </summary>
		[Column("工作量单位", TextAlign.Left)]
		public string WorkUnit { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产标签
		/// </summary>
		[Column("固定资产条码", TextAlign.Left)]
		public string BarCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产科目编号
		/// </summary>
		[Column("固定资产科目编号", TextAlign.Left)]
		public string AssetUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 累计折旧科目编号
		/// </summary>
		[Column("累计折旧科目编号", TextAlign.Left)]
		public string DepreciationUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 折旧分配科目
		/// </summary>
		[Column("折旧分配科目编号", TextAlign.Left)]
		public string AllocationUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产减值准备科目
		/// </summary>
		[Column("减值准备科目编号", TextAlign.Left)]
		public string ImpairmentUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 固定资产税金科目
		/// </summary>
		[Column("税金科目编号", TextAlign.Left)]
		public string TaxUserCode { get; set; } = string.Empty;
		/// <summary>
		/// 备注 
		/// </summary>
		[Column("备注", TextAlign.Left)]
		public string Comment { get; set; } = string.Empty;
	}
}
