using System;
using System.ComponentModel;
namespace Ac.Model.Print.Report
{
	/// <summary>
	/// The Description attribute supplies the column caption for FullName.
	/// </summary>
	[Serializable]
	public class SubsidiaryLedgerAtypeDto
	{
		/// <summary>
		/// 科目ID (or the auxiliary group key Aid_Bid_Did_Eid_Pid)
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// 科目名称
		/// </summary>
		[Description("科目名称")]
		public string FullName { get; set; }
	}
}
