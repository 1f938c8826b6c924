/*
 * Plain data holder for one serial entry: a row id, a BID, the serial text and two remark fields.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model
{
    public class SerialInfo
    {
        public int RowId { get; set; }
        public int BID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
