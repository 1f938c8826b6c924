/*
 * Holds the filters that the draft bill list posts to its data provider, which passes each one to
 * a stored procedure. It is marked Serializable, so it can be persisted with the provider.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractMaterial
{
    [Serializable]
    public class SelectSubcontractMaterialPagerParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        /// <summary>
        /// The page controller overwrites SID with 2 during Initialize.
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// These list and text filters have no initializer and start as null. The provider turns
        /// them into empty strings before the query.
        /// </summary>
        public string DealBIDs { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string KIDs { get; set; }
        public string Makers { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string ProductPIDs { get; set; }
        public string MaterialPIDs { get; set; }
        public string ProductRemarks { get; set; }
        public string MaterialRemarks { get; set; }

        /// <summary>
        /// Defaults to the text "0" rather than null, so the procedure always receives a value.
        /// </summary>
        public string IfAudit { get; set; } = "0";
        public string DiyConditon { get; set; } = "";
    }
}
