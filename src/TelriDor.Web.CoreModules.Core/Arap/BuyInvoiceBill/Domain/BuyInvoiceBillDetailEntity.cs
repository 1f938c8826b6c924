/*
 * Carries one line of a purchase invoice bill as BuyInvoiceBillDomainService.Save receives it in
 * BuyInvoiceBillEntity.Details. BillDetailDTSave copies most of these values into one row of the
 * detail table it sends to Gp_InsertInvoiceBillDT. The name-only properties such as FullName,
 * UserCode, KFullName, CargoFullName, Unit, MUnit and FloatUnit are not part of that table.
 * Neither are IsCombined, CostingMethod, ConversionRelationShip, the assistant-unit properties or
 * Draft.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    public class BuyInvoiceBillDetailEntity
    {
        /// <summary>
        /// The save path does not read this or BillType: each detail row takes the header's
        /// BillNumberID and BillType instead, so values set here do not change what is stored.
        /// </summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public string IsCombined { get; set; }
        public string GoodsNumber { get; set; }
        public int FromBillNumberID { get; set; }

        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string CargoFullName { get; set; }

        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// A value of 0 means the header's supplier is used. With a header SID of 15, a line SID of
        /// 0 is stored as 15, while a line SID of 7 stays 7.
        /// </summary>
        public int SID { get; set; }
        public int RedWord { get; set; }
        public int CargoID { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Qty, Price and Total are in the base unit given by UID. The M-prefixed values below
        /// belong to the unit in MUID and the Float-prefixed ones to the unit in FloatUID, each
        /// with its own rate.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        public decimal Rate { get; set; }
        public decimal NTotal { get; set; }
        public decimal Discount { get; set; }
        public string ConversionRelationShip { get; set; }
        public string AssistantUnit { get; set; }
        public int CustomerAssistantUnit { get; set; }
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
        public string MUnit { get; set; }
        public int MUID { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public decimal MUnitMsg { get; set; }
        public decimal MPrice { get; set; }
        public decimal NMPrice { get; set; }
        public decimal MDiscountPrice { get; set; }
        public decimal NMDiscountPrice { get; set; }
        public decimal MTaxPrice { get; set; }
        public decimal NMTaxPrice { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public int ShowOrder { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public bool Draft { get; set; }
    }
}
