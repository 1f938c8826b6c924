/*
 * Row model for importing serials from Excel: the source row number, a BID value, the serial text
 * and two remark columns.
 */
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model
{
    public class SerialInfo
    {
        public int RowId { get; set; }
        public int BID {get;set;}
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
