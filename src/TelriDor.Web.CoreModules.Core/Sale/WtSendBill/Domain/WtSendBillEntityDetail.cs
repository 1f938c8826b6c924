/*
 * Carries one detail line of a batch sales send bill (批次销售发货单) as plain settable properties with
 * no logic. BillNumberId and BillType are the only properties marked IgnoreColumn. Nothing here
 * validates, rounds or derives values, so an unset number reads 0, an unset bool reads false and
 * an unset string reads null.
 */
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain
{
    //批次销售发货单，详细信息
    public class WtSendBillEntityDetail
    {
        /// <summary>
        /// Position of this line within its bill; unlike BillNumberId and BillType it carries no
        /// IgnoreColumn mark, so it is treated like the other properties.
        /// </summary>
        public int __RowIndex { get; set; }
        //发货单ID
        [IgnoreColumn]
        public long BillNumberId { get; set; }
        //发货单类型
        [IgnoreColumn]
        public BillType BillType { get; set; }

        //货品(表FitGoods中的NumberID)
        public int PID { get; set; }
        //计价方式
        public int CostingMethod { get; set; }
        //货品代码
        public string UserCode { get; set; }
        //货品名称
        public string FullName { get; set; }
        //成本单价（用户输入的，需要和系统最近获取到的成本单价比较的）
        public decimal CostPrice { get; set; }
        //备注（包含了标记【保留成本价】）
        public string Remarks { get; set; }
        /// <summary>
        /// OrderBillNumberID, OrderBillID and OrderBillType are plain ints with no link checked
        /// between them or to BillNumberId, which is a long.
        /// </summary>
        public int OrderBillNumberID { get; set; }
        public int OrderBillID { get; set; }
        public int OrderBillType { get; set; }
        public int ID { get; set; }
        public int TeamNo { get; set; }
        /// <summary>
        /// A separate decimal beside CostPrice; this class never copies either value into the
        /// other.
        /// </summary>
        public decimal InputCostPrice { get; set; } 
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// The same three-field shape as the OrderBill fields, also ints with no checks.
        /// </summary>
        public int OldBillID { get; set; }
        public int OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        public decimal BackQty { get; set; }
        /// <summary>
        /// Each Ini value has a matching Complete value of the same type, and setting one leaves
        /// the other untouched.
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public string GoodsNumber { get; set; } 
        /// <summary>
        /// Dates are held as text, so this class does no parsing or format check.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public decimal GoodsCostTotal { get; set; }
        public bool IsInputCostPrice { get; set; }
        public decimal BQTY { get; set; }
        public int KID { get; set; }
        public int SID { get; set; }
        public int UID { get; set; }
        /// <summary>
        /// Qty, Price and Total are independent here: Total is not computed from Qty times Price,
        /// and each N-prefixed twin is set separately.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal NDiscountPrice { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal NDiscountTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal NTaxTotal { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// The M-prefixed values and MUnitRate are separate properties; this class does not derive
        /// MQty from Qty and MUnitRate.
        /// </summary>
        public int MUID { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public string MUnitMsg { get; set; }
        public decimal MPrice { get; set; }
        public decimal NMPrice { get; set; }
        public decimal MDiscountPrice { get; set; }
        public decimal NMDiscountPrice { get; set; }
        public decimal MTaxPrice { get; set; }
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// This class likewise does not derive FloatQty from FloatUnitRate, and it treats
        /// FloatUnitMsg and FloatUnit as unrelated strings.
        /// </summary>
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public int CargoID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// The invoice amount comes as a pair with an N-prefixed twin, like the price fields above.
        /// </summary>
        public decimal InvoiceQty { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public decimal ReferCostPrice { get; set; }
        public int PriceStyle { get; set; }
        public int ShowOrder { get; set; }
        public decimal SentQty { get; set; }
        public decimal PickedQty { get; set; }
        public decimal InflowQty { get; set; }
        public decimal InFactQty { get; set; }
        public decimal OutFactQty { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        /// <summary>
        /// An int rather than a bool, so values other than 0 and 1 can be stored, and nothing here
        /// limits them.
        /// </summary>
        public int RedWord { get; set; }
        public string PriceSource { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// Remarks1 and Remarks2 are free strings alongside Remarks, with no length limit set here.
        /// </summary>
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }

}
