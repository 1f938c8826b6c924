using Ac.Model.Enum;
namespace Ac.Model.System.Excel
{
	/// <summary>
	/// HeadRowLineNumber defaults to 1, meaning the header is on the first row.
	/// </summary>
	public class ConvertParameter
	{
		/// <summary>
		/// 匹配模式（文本匹配还是ID匹配）
		/// </summary>
		public ColumnSource MatchingMode { get; set; }

		/// <summary>
		/// 表头行号
		/// </summary>
		public int HeadRowLineNumber { get; set; } = 1;
	}
}
