/*
 * Carries the filters for the barcode selection pages as serializable page parameters. The
 * multi-barcode data source reads UserCode, FullName, EntyCode, ParId, HoldEntyCode and IsAccurate
 * into stored procedure arguments.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.BarcodeManagement
{
    [Serializable]
    public class BarcodeMangementEnitiy : PageBaseParams
    {
        //编码
        public string UserCode { get; set; }
        //名称
        public string FullName { get; set; }
        //品牌编码
        public string EntyCode { get; set; }
        //品牌编码
        public string HoldEntyCode { get; set; }
        // 加盟
        public string OperatorID { get; set; }

        //父级条码
        public string ParId { get; set; }
        //是否加载同级和上级条码
        public int IsAccurate { get; set; }
    }
}
