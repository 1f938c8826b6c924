/*
 * Page parameters for PtypeMultyUsercode: two user names and a mode flag that picks barcode or
 * multi-code mode.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm
{
    public class BatchPtypecodeDto : PageBaseParams
    {
        public string Pusername { get; set; }
        public string Busername { get; set; }
        public int pagetype { get; set; }//0 条码，1 多编码

    }
}
