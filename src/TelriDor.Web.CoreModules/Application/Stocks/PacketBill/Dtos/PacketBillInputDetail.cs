/*
 * Describes one detail row of a packet bill input. It holds the product, the warehouse and cargo
 * location, batch and serial data, three sets of unit and quantity values, costs, prices and fee
 * shares. CreateMapTo names PacketBillDetailEntity as its target. Code written against the
 * implemented interfaces can read and set the matching properties through them.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos
{
    [CreateMapTo(new Type[] { typeof(PacketBillDetailEntity) })]
    public class PacketBillInputDetail : IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn, IBillSerialEntityAgreeOn, IBillDetailsCostPropertyAgreeOn, IBillKtypeAndCargoAgreeOn, IBillKtypeAgreeOn, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public int __RowIndex { get; set; }
        public int ID { get; set; }
        // BillNumberID is a long while ID is an int, so copying it into an int can overflow.
        public long BillNumberID { get; set; }

        public int PID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int CostingMethod { get; set; }

        public int IfSerial { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        public bool IfUseGoodsNum { get; set; }

        public string Serial { get; set; }
        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public string Remarks { get; set; }

        // InputCostPrice is a plain decimal and reads 0 when absent, unlike the nullable cost and
        // price fields below.
        public decimal InputCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        // Nullable, so a missing batch cost price is null rather than 0.
        public decimal? GoodsCostPrice { get; set; }

        public int KID { get; set; }

        public string KFullname { get; set; }

        // A row with no cargo location carries null here, not 0.
        public int? CargoID { get; set; }

        public string CargoFullName { get; set; }
        public BillType BillType { get; set; }

        public int UID { get; set; }

        // Qty, FloatQty and MQty each pair with their own unit ID, and the float and M sets also
        // carry a rate; nothing in this class converts between them.
        public decimal Qty { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatQty { get; set; }

        public decimal FloatUnitRate { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public int MUID { get; set; }

        // Nullable cost and price fields keep the case where no value was given distinct from a
        // value of 0.
        public decimal? CostPrice { get; set; }

        public decimal? CostTotal { get; set; }

        public int? ItemID { get; set; }

        public string ItemName { get; set; }

        public int RedWord { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int IsIni { get; set; }

        public decimal? Price { get; set; }

        public decimal? Total { get; set; }

        // The row fee fields are plain decimals that read 0 when absent, unlike the nullable
        // TotalFee on the header.
        public decimal TotalFee { get; set; }
        public decimal ShareFee { get; set; }
        public decimal SumSharedPrice { get; set; }
        public decimal SumSharedTotal { get; set; }
    }
}
