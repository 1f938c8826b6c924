using System;
using SqlSugar;
namespace Ac.Model.System.Report
{
	/// <summary>
	/// Mapped to Ac_Sys_Query_Scheme. A saved filter set belongs to one employee (Eid) and one
	/// report type. PlanData is stored as a JSON string, so its shape is not checked by the
	/// database.
	/// </summary>
	[Serializable]
	[SugarTable("Ac_Sys_Query_Scheme")]
	public class Ac_Sys_Query_Scheme_Db : BaseDb
	{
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
