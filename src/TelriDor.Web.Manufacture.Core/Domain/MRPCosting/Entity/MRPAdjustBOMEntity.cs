using System;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// BOM调整: an expanded requirement row as the user adjusts it (Bill_MRPAdjustBOM), with the
    /// material's MRP data the suggestions are built from
    /// </summary>
    [Serializable]
    public class MRPAdjustBOMEntity : MRPReportBillEntity
    {
        public decimal? MinBuyQty { get; set; }
        public int MUID { get; set; }
        public decimal? SubcontractPrice { get; set; }
        public MRPPtypeEntity PtypeInfo { get; set; } = new MRPPtypeEntity();
        /// <summary>树节点文字 (the MRP page's BOM tree)</summary>
        public string Name { get; set; }
        /// <summary>有替代料</summary>
        public bool HasReplace { get; set; }

        public new MRPAdjustBOMEntity Clone() => (MRPAdjustBOMEntity)MemberwiseClone();
    }
}
