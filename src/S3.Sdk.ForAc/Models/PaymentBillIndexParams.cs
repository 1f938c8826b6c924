/*
 * Request body for CreatePaymentBill, with the same members and numeric defaults as
 * GatheringBillIndexParams but its own Comment and Remarks text. Details, BillDetails and
 * GoodsDetails all start null and must be assigned before items are added.
 */
using System.Collections.Generic;

namespace S3.Sdk.ForAc.Models
{
    public class PaymentBillIndexParams
    {
        public int BID { get; set; }
        public string BillDate { get; set; } = "";
        public string BillCode { get; set; } = "";
        public string BFullName { get; set; } = "";
        public int DealBID { get; set; }
        public string DealBName { get; set; } = "";
        public int EID { get; set; }
        public string EFullName { get; set; } = "";
        public int DID { get; set; }
        public string DFullName { get; set; } = "";
        public int CID { get; set; }
        public string CFullName { get; set; } = "";
        /// <summary>
        /// IsAssetInit and SettleStyle both default to 1.
        /// </summary>
        public int IsAssetInit { get; set; } = 1;
        public string Explain { get; set; } = "";
        public int SettleStyle { get; set; } = 1;
        /// <summary>
        /// Decimal with no initializer, so it is 0 when not set.
        /// </summary>
        public decimal Rate { get; set; }
        public string Comment { get; set; } = "固定资产批量入账单自动生成";
        public List<PaymentBillDetailsParams> Details { get; set; }
        public List<CompleteTotalByBillParams> BillDetails { get; set; }
        public List<CompleteTotalByGoodsParams> GoodsDetails { get; set; }
    }

    /// <summary>
    /// Account line of a payment bill, keyed by AID; Total and NTotal default to 0.
    /// </summary>
    public class PaymentBillDetailsParams
    {
        public int AID { get; set; }
        public string UserCode { get; set; } = "";
        public string FullName { get; set; } = "";
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public string Remarks { get; set; } = "固定资产批量入账单自动生成";
    }
}
