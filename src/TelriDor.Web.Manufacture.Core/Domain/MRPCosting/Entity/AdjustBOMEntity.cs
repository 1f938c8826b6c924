using System;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// The adjusted BOM rows as the MRP page posts them for a re-computation (MRPAdjustBOMEntity's rows)
    /// </summary>
    [Serializable]
    public class AdjustBOMEntity : MRPAdjustBOMEntity
    {
    }
}
