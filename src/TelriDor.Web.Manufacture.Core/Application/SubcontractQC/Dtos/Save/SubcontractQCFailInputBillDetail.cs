/*
 * Save-time row for the failure-disposition grid of a subcontract QC bill. It holds quantities in
 * base and auxiliary units, the disposition type and result text, and row ordering data.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save
{
    public class SubcontractQCFailInputBillDetail
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public int? ID { get; set; }
        public long BillID { get; set; }
        public decimal Qty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public int FailType { get; set; }

        public decimal? Discount { get; set; }
        public string FailResult { get; set; }

        public int ShowOrder { get; set; }
        public string RelativeRowID { get; set; }

        public bool IsBillRefer { get; set; }

        /// <summary>
        /// The message and remark strings default to empty, but FailResult has no default and may
        /// be null.
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";
        public string Remarks { get; set; } = "";
    }
}
