/*
 * Holds the filters that the audit-bill list posts to its data provider. It is marked
 * Serializable, so it can be persisted with the provider.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractMaterial
{
    [Serializable]
    public class SelectSubcontractMaterialAuditBillPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// These strings have no initializer and start as null. The provider applies AsEmptyIfNull
        /// to each of them except Maker.
        /// </summary>
        public string DealBIDs { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string KIDs { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// An int flag, so it defaults to 0.
        /// </summary>
        public int IfRedword { get; set; }
        public string Maker { get; set; }
        /// <summary>
        /// Only Remarks and DiyConditon start as empty strings.
        /// </summary>
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
