/*
 * Serializable data carrier holding a bill number id, a bill type, an ID and a BID.
 */
using System;

namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{
	/// <summary>
    /// TelriDor.Web.ReportModules.Arap.BillJsAnalyze.AutoSfSkInput
    /// </summary>
	[Serializable]
	public class AutoSfSkInput : TelriDor.IDto, TelriDor.IModel
    {
		public long BillnumberId { get; set; }

		public int BillType { get; set; }
		public long ID { get; set; }
		public int BID { get; set; }
  
    }
}
