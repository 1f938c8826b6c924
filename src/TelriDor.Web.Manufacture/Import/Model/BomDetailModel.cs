/*
 * Import row model for a BOM material line: extends BomDetailEntity with text columns for
 * quantity, code, loss rate and remarks, the source row number and an error message that starts
 * empty.
 */
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Import.Model
{
    /// <summary>
    /// 物料明细
    /// </summary>
    public class BomDetailModel: BomDetailEntity
    {
        public string ErrMsg { get; set; } = "";
        public string MaterialQty { get; set; }
        public string MaterialCode { get; set; }
        public int RowId { get; set; }
        public string LossRateStr { get; set; }
        public string LossRange { get; set; }
        public string MaterialRemarks { get; set; } = "";
        
    }
}
