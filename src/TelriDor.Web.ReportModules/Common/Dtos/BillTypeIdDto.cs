/*
 * Identifies a bill by its code, number ID, optional Sid, type, name and import type.
 */
namespace TelriDor.Web.ReportModules.Common.Dtos
{
    public class BillTypeIdDto
    {
        public string BillCode { get; set; }
        public long BillNumberId { get; set; }
        public int? Sid { get; set; }
        public int BillType { get; set; }
        public string BillName { get; set; }

        public int ImportType { get; set; }
    }
}
