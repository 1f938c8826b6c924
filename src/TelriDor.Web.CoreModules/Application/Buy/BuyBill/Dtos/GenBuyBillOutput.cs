/*
 * Holds one generated purchase detail row on the buy detail base. It carries cost and price-rule
 * data for the row, the units and staff it is tied to, and references to two linked bills.
 */
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    public class GenBuyBillOutput : BuyModules_DetailsBaseModel
    {
        public int BillType { get; set; }
        public int FailBillID { get; set; }

        /// <summary>
        /// The three dates are strings rather than DateTime, so their format is decided by the code
        /// that fills them.
        /// </summary>
        public string BillDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal OldQty { get; set; }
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
        /// The PQSendBill and OrderBill fields each form a triple of a long number ID, a type and
        /// an int bill ID. This matches the long BillNumberId and int ID pairing used by the other
        /// detail DTOs.
        /// </summary>
        public long PQSendBillNumberID { get; set; }

        public int PQSendBillType { get; set; }

        public int PQSendBillID { get; set; }

        public long OrderBillNumberID { get; set; }

        public int OrderBillType { get; set; }

        public int OrderBillID { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal CRate { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public int IsGift { get; set; }
        /// <summary>
        /// 出库仓库的id
        /// </summary>
        public int CargoKID { get; set; }
    }
}
