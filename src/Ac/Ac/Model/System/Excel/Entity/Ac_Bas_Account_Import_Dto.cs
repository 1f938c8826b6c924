/*
 * Describes one row of an account (科目) spreadsheet import. Each Column attribute gives its
 * property a header text and a left alignment. Every property is a string initialised to empty, so
 * an unset value reads as empty text, not null, and values such as direction or the yes/no flags
 * stay unparsed. The error code, message and row index for the row come from ImportExportBase.
 */
using System;
using Ac.Model.Attr;
namespace Ac.Model.System.Excel.Entity
{
	[Serializable]
	public class Ac_Bas_Account_Import_Dto : ImportExportBase
	{
		/// <summary>
		/// The parent account is given by its code text, not by an id.
		/// </summary>
		[Column("父类科目编号", TextAlign.Left)]
		public string ParentUserCode { get; set; } = string.Empty;
		[Column("科目编号", TextAlign.Left)]
		public string UserCode { get; set; } = string.Empty;
		[Column("科目名称", TextAlign.Left)]
		public string FullName { get; set; } = string.Empty;
		[Column("科目简名", TextAlign.Left)]
		public string Name { get; set; } = string.Empty;
		[Column("拼音码", TextAlign.Left)]
		public string PyCode { get; set; } = string.Empty;
		/// <summary>
		/// Held as raw text like every other column here, including the yes/no flags below.
		/// </summary>
		[Column("余额方向", TextAlign.Left)]
		public string Direction { get; set; } = string.Empty;
		[Column("科目类型", TextAlign.Left)]
		public string Type { get; set; } = string.Empty;
		[Column("外币核算", TextAlign.Left)]
		public string ValidCurrency { get; set; } = string.Empty;
		[Column("期末调汇", TextAlign.Left)]
		public string FinalAdjustment { get; set; } = string.Empty;
		[Column("数量核算", TextAlign.Left)]
		public string ValidQty { get; set; } = string.Empty;
		[Column("计量单位", TextAlign.Left)]
		public string UnitUserCode { get; set; } = string.Empty;
		[Column("现金科目", TextAlign.Left)]
		public string BankType { get; set; } = string.Empty;
		[Column("银行科目", TextAlign.Left)]
		public string CashType { get; set; } = string.Empty;
		[Column("核算往来", TextAlign.Left)]
		public string CheckBtype { get; set; } = string.Empty;
		[Column("核算部门", TextAlign.Left)]
		public string CheckDepartment { get; set; } = string.Empty;
		[Column("核算职员", TextAlign.Left)]
		public string CheckEmployee { get; set; } = string.Empty;
		[Column("核算商品", TextAlign.Left)]
		public string CheckPtype { get; set; } = string.Empty;
	}
}
