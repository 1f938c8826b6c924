/*
 * Import row model for a BOM process step: extends BomProcedureEntity with text fields for
 * procedure, next procedure, work group, workshop, equipment and pricing details, plus the source
 * row number and an error message that starts empty.
 */
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Import.Model
{
    /// <summary>
    /// 工艺步骤
    /// </summary>
    public class BomProcedureModel : BomProcedureEntity
    {
        public string ErrMsg { get; set; } = "";
        public string ProcedureInfo { get; set; }
        public string NextProcedureInfo { get; set; }
        public string WorkGroupInfo { get; set; }
        public string WorkShopInfo { get; set; }
        public string HasAllowOvermove { get; set; }
        public string EtypeInfo { get; set; }
        public string EquipmentInfo { get; set; }
        public string ProcedureRemarks { get; set; }
        public string PricingTypeStr { get; set; }
        public int RowId { get; set; }
    }
}
