/*
 * Describes one row of report data used for bill transfer. On top of BuyModules_DetailsBaseModel
 * it carries the source bill type and date, the goods cost and batch details, the price-rule IDs,
 * the parties and the linked send and order bills.
 */
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.ReportModules.Buy.BuyTransfer.Dto
{
    /// <summary>
    /// 报表转单数据结构 20210531
    /// </summary>
    [System.Serializable]
    public class BuyTransferLoadDto : BuyModules_DetailsBaseModel
    {
        public int BillType { get; set; }
        public int FailBillID { get; set; }
        /// <summary>
        /// The dates in this DTO are kept as strings, not DateTime.
        /// </summary>
        public string BillDate { get; set; }

        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set;}
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public int PriceRuleID { get; set; }
        public int PriceDetailID { get; set; }
        public int PrePriceNum { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        /// <summary>
        /// Each linked bill is identified by three values: a long number ID, a bill type and an int
        /// bill ID. The order bill below follows the same pattern.
        /// </summary>
        public long PQSendBillNumberID { get; set; }
        public int PQSendBillType { get; set; }
        public int PQSendBillID { get; set; }
        public long OrderBillNumberID { get; set; }
        public int OrderBillType { get; set; }
        public int OrderBillID { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// CRate is stored as a decimal alongside CID.
        /// </summary>
        public decimal CRate { get; set; }
        public int IsGift { get; set; }
        public int CargoKID { get; set; }

    }
}
