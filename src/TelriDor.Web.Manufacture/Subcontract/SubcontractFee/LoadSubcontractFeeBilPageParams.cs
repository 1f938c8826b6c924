/*
 * Carries filter values for loading a subcontract fee bill page, extending
 * SelectBillPageBaseParams with bill, status, date, person, currency and fee fields; it has no
 * logic, and most string fields start as empty strings while the int fields start at zero.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application;
namespace TelriDor.Web.Manufacture.Subcontract.SubcontractFee
{
	using Newtonsoft.Json;
	using System;

	[Serializable]
	public class LoadSubcontractFeeBilPageParams : SelectBillPageBaseParams
	{
		public string BillCode { get; set; } = "";      //单据编码
		public String AbortStatus { get; set; } = ""; //作废状态
		/// <summary>
		/// Unlike the other initialized strings, this one starts as "0" instead of empty.
		/// </summary>
		public String IfAudit { get; set; } = "0";        //审核状态
		public String MaterialStatus { get; set; } = "";      //到料状态
		public int SID { get; set; } //结算对象ID
		public String PlanEndDate { get; set; } = "";     //计划截止
		public String PlanStartDate { get; set; } = "";//计划时间
		public String Explain { get; set; } = "";     //订单说明
		public String Comment { get; set; } = "";     //备注
		public String Remarks { get; set; } = "";     //订单备注
		/// <summary>
		/// EID, DID, FeeType and TaskState have no initializer, so they start as null rather than
		/// empty.
		/// </summary>
		public string EID { get; set; }     //员工id
		public String DID { get; set; }//部门ID
		public String DealBID { get; set; } = "";//经办人ID
		public String BID { get; set; } = ""; //录入人ID
		public String CheckeId { get; set; } = "";//审核人ID
		public String DiyConditon { get; set; } = "";//自定义检索条件
		public int CID { get; set; }//币种ID
		public int AID { get; set; }//单据标识
		public String FeeType { get; set; }//费用类型
		public String TaskState { get; set; }//任务状态
	}
}
