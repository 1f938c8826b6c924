/*
 * Holds the filter values posted by the subcontract-back draft selection page.
 * LoadSubcontractBackDraftDataProvider maps each field to a stored-procedure parameter.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;

using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    [Serializable()]
    public class LoadSubcontractBackDraftPageParam : SelectBillPageBaseParams
    {
        public int CID { get; set; }
        public String ClientBIDs { get; set; }
        public int SID { get; set; }
        public String SFullName { get; set; }
        public String DealBIDs { get; set; }
        public String BIDs { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string KOutIDs { get; set; }
        public string Makers { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string ProductPIDs { get; set; }//PID  产品名称
        public string MaterialPIDs { get; set; }//PID  材料名称
        public string ProductRemarks { get; set; }         //产品备注
        public string MaterialRemarks { get; set; }        //材料备注
        /// <summary>
        /// Starts as "0", so the audit filter is sent as "0" unless the client replaces it.
        /// </summary>
        public string IfAudit { get; set; } = "0";//审核状态
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
