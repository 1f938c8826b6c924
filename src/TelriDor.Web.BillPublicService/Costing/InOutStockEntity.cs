/*
 * Describes one stock movement row returned by GP_Costing_GetInOutStock and the key sent to it. It
 * holds bill identity, quantities, cost and discount amounts, dates and flags. It mixes four
 * public fields with auto-properties, and every flag is an int rather than a bool.
 */
using System;

namespace TelriDor.Web.BillPublicService.Costing
{
    public class InOutStockEntity
    {
        /// <summary>
        /// These four are fields, not properties, so reflection over properties alone will not find
        /// them.
        /// </summary>
        public int IsProduct;
        public int RelativeProductRowID;
        public decimal TotalFee;
        public decimal ShareFee;

        public long BillNumberID { get; set; }
        public long ID { get; set; }
        /// <summary>
        /// SID, PID and KID are the only members GetInOutStock copies into the table it sends.
        /// </summary>
        public int BillType { get; set; }
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal Qty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal DiscountTotal { get; set; }
        public int SID { get; set; }
        public long OldBillID { get; set; }
        public long OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        public DateTime BillTime { get; set; }
        public DateTime BillDate { get; set; }
        public DateTime PostTime { get; set; }
        public int InOrOut { get; set; }
        public int AllotStock { get; set; }
        public string CostPriceSource { get; set; }
        public int IsWorkShop { get; set; }
        public int IsSubcontract { get; set; }
        public int WID { get; set; }
        public int DealBID { get; set; }
        public int PacketDiff { get; set; }
        public int IsNormalCost { get; set; }
        public int IsCostSet { get; set; }
    }
}
