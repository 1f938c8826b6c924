/*
 * Holds one goods-level row of settlement data, the element type of
 * GatheringBillOutputEntity.GoodsDetails: bill keys, product and staff fields, quantities and
 * money columns. It is a plain property bag with no behaviour or checks.
 */
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    public class CompleteTotalByGoodsOutputEntity
    {
        public int ID { get; set; }
        public int GoodsBillNumberID { get; set; }
        public int MoneyBillNumberID { get; set; }
        public int GoodsBillID { get; set; }
        public bool Draft { get; set; }
        public string Billdate { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// FullName starts as an empty string rather than null, unlike every other string field in
        /// this type.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// Qty, CompleteQTY and UnCompleteQty are set independently; nothing here keeps
        /// UnCompleteQty equal to Qty minus CompleteQTY.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal NTaxPrice { get; set; }
         public decimal NTotalMoney { get; set; }
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// CompleteTotal and NCompleteTotal are separate columns, and neither is derived from the
        /// other here.
        /// </summary>
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// UnCompleteQty is a decimal, as Qty and CompleteQTY are, so any fractional part is kept
        /// when a value is put into it.
        /// </summary>
        public decimal UnCompleteQty { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public int RedWord { get; set; }
        public int BillType { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }

        public decimal Rate { get; set; }
        public  int EID { get; set; }
        public string EUserCode { get; set; }
        public int CID { get; set; }
    }
}
