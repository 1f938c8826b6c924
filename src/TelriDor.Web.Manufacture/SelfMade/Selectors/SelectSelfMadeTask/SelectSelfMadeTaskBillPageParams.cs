/*
 * Carries the filters for the self-made task selectors: the date fields from the base class, plus
 * bill type, ID lists, text filters and status fields. The constructor records the session
 * operator, and every new instance starts with SID 2, IsMain "99" and IsQuery true. The dispatch
 * index provider reads IsQuery to decide whether to run its query at all.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask
{
	[Serializable]
	public class SelectSelfMadeTaskBillPageParams : SelectBillPageBaseParams
	{
		/// <summary>
		/// 操作员ID
		/// </summary>
		public int OperatorId { get; set; }
		public string Billnumberids { get; set; }
		/// <summary>
		/// The dispatch controller copies this SID into the parameters of its index data source, so
		/// the default of 2 applies unless the page sets another value.
		/// </summary>
		public int SID { get; set; } = 2;
		public string IsMain { get; set; } = "99";
		/// <summary>
		/// When IsQuery is false, SelectSelfMadeTaskDispatchBillIndexProvider.Query returns an
		/// empty table without calling the database.
		/// </summary>
		private bool isQuery = true;
		public bool IsQuery { get => isQuery; set => isQuery = value; }

		public SelectSelfMadeTaskBillPageParams()
		{
			OperatorId = SessionManager.EID;
		}

		public BillType BillType { get; set; }
		public string WIDs { get; set; }

		public string SelfModeType { get; set; }
		public string TaskStatus { get; set; }
		public string EIDs { get; set; }
		public string DIDs { get; set; }
		public string Makers { get; set; }
		public string BillCode { get; set; }
		public string Explain { get; set; }
		public string Comment { get; set; }
		public string ProductPIDs { get; set; }
		public string MaterialPIDs { get; set; }

		public string ProductRemarks { get; set; }
		public string MaterialRemarks { get; set; }
		public string DoneState { get; set; }
		public string ReworkState { get; set; }
		public string ProcedureTypes { get; set; }
		public string ProcedureIds { get; set; }
		public string ProcedureRemarks { get; set; }
		public string Remarks { get; set; }
		public string ReportState { get; set; }
		public string Filter { get; set; }
		public string Status { get; set; }
		public string DiyConditon { get; set; }
	}
}
