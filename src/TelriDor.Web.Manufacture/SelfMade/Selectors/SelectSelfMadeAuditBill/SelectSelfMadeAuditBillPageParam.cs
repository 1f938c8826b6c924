/*
 * Holds the serializable filter values for the self-made audit bill selector. The page fills these
 * values, and its data provider passes them to the stored procedure.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeAuditBill
{
    [Serializable]
    public class SelectSelfMadeAuditBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int? SID { get; set; }
        public string WID { get; set; }
        public string EID { get; set; }
        public string PID { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int IfRedword { get; set; }
        /// <summary>
        /// A new object starts with empty text for Remarks and DiyConditon instead of null.
        /// </summary>
        public string Remarks { get; set; } = "";

        public string DiyConditon { get; set; } = "";

        public SelectSelfMadeAuditBillPageParam()
        {
        }
    }
}
