/*
 * Request body for CreateGatherAddBill: a header plus a list of detail lines. Every string starts
 * as an empty string or a fixed note, so Details is the only member that is null when left unset.
 */
using System.Collections.Generic;

namespace S3.Sdk.ForAc.Models
{
    public class GatheringAddBillIndexParams
    {
        public string BillDate { get; set; } = "";
        public string BillCode { get; set; } = "";
        public int EID { get; set; }
        public string EFullName { get; set; } = "";
        public int DID { get; set; }
        public string DFullName { get; set; } = "";
        public int CID { get; set; }
        public string CFullName { get; set; } = "";
        public string Explain { get; set; } = "";
        public decimal Rate { get; set; }
        public string Comment { get; set; } = "固定资产减少自动生成";
        /// <summary>
        /// Defaults to 1, the same default used by every bill header in these models.
        /// </summary>
        public int IsAssetInit { get; set; } = 1;
        public List<GatheringAddBillDetailsParams> Details { get; set; }
    }

    public class GatheringAddBillDetailsParams
    {
        public int BID { get; set; }
        public string FullName { get; set; } = "";
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        /// <summary>
        /// Nullable, so a caller can send null explicitly; left unset it is 9999.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        public string Remarks { get; set; } = "固定资产减少自动生成";
    }
}
