using System;
namespace Ac.Model.System.Report
{
	/// <summary>
	/// Mirror of Ac_Sys_Query_Scheme_Db with an explicit Id. IsDefault marks the scheme to load
	/// first; nothing here limits each employee and type to one default.
	/// </summary>
	[Serializable]
	public class Ac_Sys_Query_Scheme_Dto
	{
		/// <summary>
		/// 主键ID
		/// </summary>
		public long Id { get; set; }
		/// <summary>
		/// 员工ID
		/// </summary>
		public int Eid { get; set; }
		/// <summary>
		/// 方案类型 0-科目余额表【sum_payment】
		/// </summary>
		public Enum.Report.QuerySchemeType Type { get; set; }
		/// <summary>
		/// 方案名称
		/// </summary>
		public string FullName { get; set; }
		/// <summary>
		/// 是否默认 false-否 true-是
		/// </summary>
		public bool IsDefault { get; set; }
		/// <summary>
		///方案数据 json格式
		/// </summary>
		public string PlanData { get; set; }
	}
}
