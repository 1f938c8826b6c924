/*
 * Holds the material selector's filter values and is marked serializable. BillCode, Remarks and
 * DiyConditon start as empty strings and IfAudit starts as "0". The other string filters start as
 * null, and the data provider passes Maker, Explain and Comment through unchanged.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeMaterial
{

    [Serializable]
    public class SelectSelfMadeMaterialBillPageParams : SelectBillPageBaseParams
    {
        public string BillCode { get; set; } = "";

        public int BillType { get; set; }

        public string IfAudit { get; set; } = "0";

        public int SID { get; set; }

        public string EID { get; set; }

        public string WID { get; set; }

        public string KID { get; set; }

        public string DID { get; set; }

        public string Maker { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string Remarks { get; set; } = "";

        public string DiyConditon { get; set; } = "";
    }
}
