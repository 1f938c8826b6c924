/*
 * Request body for CreatePayAddBill, shaped like GatheringAddBillIndexParams: a header plus
 * Details, the only member that is null by default.
 */
using System.Collections.Generic;

namespace S3.Sdk.ForAc.Models
{
    public class PayAddBillIndexParams
    {
        /// <summary>
        /// 单据日期
        /// </summary>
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
        /// <summary>
        /// Sent as the bill comment unless the caller replaces it; the detail lines' Remarks
        /// default to the same text.
        /// </summary>
        public string Comment { get; set; } = "固定资产批量入账单自动生成";
        public int IsAssetInit { get; set; } = 1;
        public List<PayAddBillDetailsParams> Details { get; set; }
    }

    public class PayAddBillDetailsParams
    {
        public int BID { get; set; }
        public string FullName { get; set; } = "";
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        /// <summary>
        /// Nullable with a 9999 default, so a line the caller does not touch sends 9999, not null.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        public string Remarks { get; set; } = "固定资产批量入账单自动生成";
    }
}
