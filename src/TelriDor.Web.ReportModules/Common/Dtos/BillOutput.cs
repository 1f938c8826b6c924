/*
 * Reports a bill operation's success, message, validation flag and data text, along with the bill
 * number and type involved.
 */
namespace TelriDor.Web.ReportModules.Common.Dtos
{
    public class BillOutput
    {
        public bool Result { get; set; }
        public string data { get; set; }
        public string Message { get; set; }
        public bool IsValidate { get; set; }
        public long Billnumberid { get; set; }
        public int BillType { get; set; }
    }
}
