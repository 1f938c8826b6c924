/*
 * Holds one serial record of a bill: the bill number and Id it belongs to, the serial text and two
 * remark fields.
 */
namespace TelriDor.Web.CoreModules.Application.Common
{
    public class BillSerial
    {
        public long BillnumberId { get; set; }
        public int Id { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
