/*
 * Holds the filter values posted by the subcontract-back bill selection page.
 * LoadSubcontractBackBillDataProvider maps each field to a stored-procedure parameter.
 */
using System;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;


using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;


namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    [Serializable()]
    public class LoadSubcontractBackPageParam : SelectBillPageBaseParams
    {
        public int CID { get; set; }
        public String ClientBIDs { get; set; }
        public int SID { get; set; }
        public String SFullName { get; set; }
        public String DealBIDs { get; set; }
        public String BIDs { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string KIDs { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string DiyConditon { get; set; } = "";
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int IfRedword { get; set; }
        public string Makers { get; set; }
        public string ProductRemarks { get; set; }         //产品备注
        public string MaterialRemarks { get; set; }        //材料备注
    }
}
