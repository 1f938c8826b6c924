/*
 * Holds one product line of a packet bill as plain settable properties with no logic of its own.
 * PacketBillEntity keeps these rows in two lists, DetailsOut and DetailsIn. The implemented
 * interfaces expose the row's product, warehouse and cargo, serial, cost and three quantity groups
 * to shared bill code.
 */
using TelriDor;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    public class PacketBillDetailEntity : TelriDor.Web.Models.IBillDetailsIDAgreeOn<int>, TelriDor.Web.Models.IPtypeEntityAgreeOn_Int,
         TelriDor.Web.Models.IBillSerialEntityAgreeOn, TelriDor.Web.Models.IBillDetailsCostPropertyAgreeOn, TelriDor.Web.Models.IBillKtypeAndCargoAgreeOn, 
         TelriDor.Web.Models.IBillDetailsMQtyPropertyAgreeOn, TelriDor.Web.Models.IBillDetailsQtyPropertyAgreeOn, TelriDor.Web.Models.IBillDetailsFloatQtyPropertyAgreeOn
    {
        public int ID { get; set; }

        /// <summary>
        /// __RowIndex is kept apart from ID and ShowOrder. The overflow validator passes a field of
        /// the same name to its serial checks.
        /// </summary>
        public int __RowIndex { get; set; }

        public long BillNumberID { get; set; }

        public int PID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int CostingMethod { get; set; }

        public int IfSerial { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        public bool IfUseGoodsNum { get; set; }

        public decimal InputCostPrice { get; set; }
        public bool IsInputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal? GoodsCostPrice { get; set; }

        public int KID { get; set; }

        public string KFullname { get; set; }

        /// <summary>
        /// CargoID is nullable, so a row can carry a warehouse KID with no cargo location.
        /// </summary>
        public int? CargoID { get; set; }

        public string CargoFullName { get; set; }

        public int UID { get; set; }

        /// <summary>
        /// Quantities come in three groups: Qty with UID, MQty with MUnitRate and MUID, and
        /// FloatQty with FloatUnitRate and FloatUID.
        /// </summary>
        public decimal Qty { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatQty { get; set; }

        public decimal FloatUnitRate { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public int MUID { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public int InOrOut { get; set; }

        public string Remarks { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// Cost and price amounts are nullable, so a missing amount stays distinct from zero. The
        /// fee-sharing amounts below are plain decimals that default to zero.
        /// </summary>
        public decimal? CostPrice { get; set; }

        public decimal? CostTotal { get; set; }

        public decimal? Price { get; set; }

        public decimal? Total { get; set; }

        public int ItemID { get; set; }

        public int RedWord { get; set; }

        [ListShowOrder(1)]
        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// IsIni is an int here but a bool on PacketBillEntity, so copying it between the two needs
        /// a conversion.
        /// </summary>
        public int IsIni { get; set; }

        public BillType BillType { get; set; }

		public decimal TotalFee { get; set; }

        public decimal ShareFee { get; set; }

        public decimal SumSharedPrice { get; set; }

        public decimal SumSharedTotal { get; set; }
    }
}
