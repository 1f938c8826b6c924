using System;
namespace Ac.Model.System.Excel
{
	/// <summary>
	/// Code defaults to 200 and IsErrorRow to false, so a row counts as valid until the import
	/// marks it. DataRowLineNumber is zero based and refers to the original sheet row, which lets
	/// error reports point back to the source.
	/// </summary>
	[Serializable]
	public class ImportExportBase
	{
		#region 导入异常行记录公共字段

		/// <summary>
		/// 导入错误记录状态码
		/// </summary>
		public int Code { get; set; } = 200;

		/// <summary>
		/// 导入错误记录信息
		/// </summary>
		public string Message { get; set; } = string.Empty;

		/// <summary>
		/// 数据记录原来的行索引（从0开始）
		/// </summary>
		public int DataRowLineNumber { get; set; }

		/// <summary>
		/// 是否为异常行
		/// </summary>
		public bool IsErrorRow { get; set; }

		#endregion 导入异常行记录公共字段
	}
}
