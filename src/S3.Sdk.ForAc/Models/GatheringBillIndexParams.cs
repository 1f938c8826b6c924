/*
 * Request body for CreateGatheringBill. Beyond the header it carries three lists, all null until
 * set. Details holds account lines keyed by AID, BillDetails holds bill-level completion totals,
 * and GoodsDetails holds goods-line completion totals.
 */
using System.Collections.Generic;

namespace S3.Sdk.ForAc.Models
{
    public class GatheringBillIndexParams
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
        public int IsAssetInit { get; set; } = 1;
        public string Explain { get; set; } = "";
        /// <summary>
        /// Defaults to 1 unless the caller sets another value.
        /// </summary>
        public int SettleStyle { get; set; } = 1;
        public decimal Rate { get; set; }
        public string Comment { get; set; } = "固定资产减少单自动生成";
        /// <summary>
        /// Unlike the add-bill detail lines, these lines carry AID and UserCode and have no
        /// AlertDay.
        /// </summary>
        public List<GatheringBillDetailsParams> Details { get; set; }
        public List<CompleteTotalByBillParams> BillDetails { get; set; }
        public List<CompleteTotalByGoodsParams> GoodsDetails { get; set; }
    }

    /// <summary>
    /// Strings default to empty or a fixed note, so only the numeric members need setting for a
    /// minimal line.
    /// </summary>
    public class GatheringBillDetailsParams
    {
        public int AID { get; set; }
        public string UserCode { get; set; } = "";
        public string FullName { get; set; } = "";
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public string Remarks { get; set; } = "固定资产减少单自动生成";
    }
}
