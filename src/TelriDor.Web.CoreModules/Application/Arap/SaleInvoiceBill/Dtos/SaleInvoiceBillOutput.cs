/*
 * Defines the shape that SaleInvoiceBillAppService.LoadBill returns. The domain service loads a
 * SaleInvoiceBillOutputEntity, and the mapper copies it into SaleInvoiceBillOutput as the
 * CreateMapFrom attributes on both classes declare. The header mirrors SaleInvoiceBillInput but
 * uses non-nullable numbers and adds display names such as MakerName and AuditorName. Each detail
 * row likewise adds read-back values such as CargoName, ItemName and ValidDate.
 */
using System;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos
{
    /// <summary>
    /// Mapped from SaleInvoiceBillOutputEntity, with EntityClass set to LowerCaseKey true, as on
    /// the detail class.
    /// </summary>
    [CreateMapFrom(typeof(SaleInvoiceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleInvoiceBillOutput
    {
        public long BillNumberID { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int InvoiceType { get; set; }
        public string InvoiceCode { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// Unlike the input, BID, EID, DID, SID and the other ids here are plain ints, so a value
        /// the mapper never sets stays 0 rather than null.
        /// </summary>
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int Maker { get; set; }
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// Header money fields are non-nullable decimals, so a total that was never set reads as 0.
        /// </summary>
        public decimal Tax { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TaxTotalMoney { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public decimal OtherTotal { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public decimal Rate { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NTaxTotalMoney { get; set; }

        public int DealBID { get; set; }//往来单位
        public string DealBName { get; set; }

        public int Auditor { get; set; }//审核人员
        public string AuditorName { get; set; }
        public int IfYearBill { get; set; }

        /// <summary>
        /// A public field that starts as an empty list, matching the input's Details; each element
        /// is a mapped SaleInvoiceBillDetailOutput.
        /// </summary>
        public List<SaleInvoiceBillDetailOutput> Details = new List<SaleInvoiceBillDetailOutput>();
    }

    [CreateMapFrom(typeof(SaleInvoiceBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleInvoiceBillDetailOutput
    {
        /// <summary>
        /// BillNumberID is a long here while FromBillNumberID is an int, just as on the input row.
        /// </summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }

        public int KID { get; set; }
        public string KFullName { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Remarks { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// SFullName, CargoName, ItemName, ItemTypeID and ValidDate exist only on the output row,
        /// so they are filled when a bill is loaded and are never sent on save.
        /// </summary>
        public string SFullName { get; set; }
        public int RedWord { get; set; }
        public int CargoID { get; set; }
        public string CargoName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int ItemTypeID { get; set; }
        public string GoodsNumber { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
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

        public int MUID { get; set; }
        public string MUnit { get; set; }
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
        /// <summary>
        /// ProduceDate and ValidDate are strings, so their format is whatever the loaded entity
        /// supplies.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
    }
}
