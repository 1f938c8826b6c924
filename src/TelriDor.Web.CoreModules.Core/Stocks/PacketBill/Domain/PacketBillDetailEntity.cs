/*
 * Holds one row of a packet bill's details as plain settable properties with no logic of its own.
 * Its AgreeOn interfaces let shared bill code read and write the product, serial, cost, warehouse
 * and cargo, and quantity fields through common contracts. PacketBillEntity keeps these rows in
 * two lists, DetailsOut and DetailsIn.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    public class PacketBillDetailEntity : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Long, IPtypePropertyAgreeOn,
        IBillSerialEntityAgreeOn, IBillDetailsCostPropertyAgreeOn, IBillKtypeAndCargoAgreeOn, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public int ID { set; get; }
        public int __RowIndex { get; set; }
        public long BillNumberID { set; get; }
        public long PID { set; get; }
        public string UserCode { set; get; }
        public string FullName { set; get; }
        public int CostingMethod { set; get; }
        public int IfSerial { set; get; }
        public int SerialLength { set; get; }
        public bool IsService { set; get; }
        public bool IfUseGoodsNum { set; get; }
        public decimal InputCostPrice { set; get; }
        public bool IsInputCostPrice { set; get; }
        public int GoodsCostOrder { set; get; }
        public string GoodsNumber { set; get; }
        public string ProduceDate { set; get; }
        public string ValidDate { set; get; }
        public decimal? GoodsCostPrice { set; get; }
        public long KID { set; get; }
        public string KFullname { set; get; }
        /// <summary>
        /// KID cannot be null but CargoID can, so code reading the cargo must handle a missing
        /// value.
        /// </summary>
        public int? CargoID { set; get; }
        public string CargoFullName { set; get; }
        public int UID { set; get; }
        /// <summary>
        /// Quantity is held in three forms: Qty with unit UID, FloatQty with FloatUID and
        /// FloatUnitRate, and MQty with MUID and MUnitRate; only the last two carry a rate.
        /// </summary>
        public decimal Qty { set; get; }
        public int FloatUID { get; set; }
        public decimal FloatQty { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal MQty { set; get; }
        public decimal MUnitRate { set; get; }
        public int MUID { set; get; }
        public string Serial { set; get; }
        /// <summary>
        /// 表头_备用1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 表头_备用2
        /// </summary>
        public string Remarks2 { get; set; }
        public int InOrOut { set; get; }
        public string Remarks { set; get; }
        public int SID { set; get; }
        /// <summary>
        /// The cost and price amounts are nullable, so an unset amount stays null rather than
        /// reading as 0.
        /// </summary>
        public decimal? CostPrice { set; get; }
        public decimal? CostTotal { set; get; }
        public decimal? Price { set; get; }
        public decimal? Total { set; get; }
        public int ItemID { set; get; }
        public int RedWord { set; get; }
        /// <summary>
        /// ShowOrder carries the ListShowOrder attribute with argument 1; what that does depends on
        /// the code that reads the attribute.
        /// </summary>
        [TelriDor.ListShowOrder(1)]
        public int ShowOrder { set; get; }
        public bool Draft { set; get; }
        public int IsIni { set; get; }
        public BillType BillType { get; set; }

    }
}
