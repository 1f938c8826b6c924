/*
 * Export shapes for invoice bills: InvoiceBillOutputEntity is the header row and holds its
 * InvoiceBillDetailOutputEntity lines in Details, and both are marked Serializable. The header
 * carries parties as ID and name pairs such as BID/BFullName, EID/EFullName and DID/DFullName,
 * plus totals, tax and rate. Each detail line carries item, stock, unit, float unit, price,
 * discount and tax fields, many with an N-prefixed twin. Only the header implements IEntity.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    //导出总表输出的对象
    [Serializable]
    public class InvoiceBillOutputEntity: IEntity
    {
    public long BillNumberID { get; set; }
    /// <summary>
    /// BillDate is kept as a string, while LastUpdateTime and CheckTime below are DateTime values.
    /// </summary>
    public string BillDate { get;set;}
    public string BillCode { get;set; }
    /// <summary>
    /// Uses the BillType enum, whereas the detail's FromBillType is a plain int.
    /// </summary>
    public BillType BillType { get; set; }
    public int InvoiceType { get; set; }
    public string InvoiceCode { get; set; }
    public string Comment { get; set; }
    public string Explain { get; set; }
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
    /// <summary>
    /// Non-nullable, so a header built without a check time holds DateTime.MinValue.
    /// </summary>
    public DateTime CheckTime { get; set; }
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
    public int DealBID { get; set; }
    public string DealBName { get; set; }
    public int Auditor { get; set; }
    public string AuditorName { get; set; }
    public int IfYearBill { get; set; }

    /// <summary>
    /// A public field created empty, so Details is never null on a new header and lines can be
    /// added at once.
    /// </summary>
    public List<InvoiceBillDetailOutputEntity> Details = new List<InvoiceBillDetailOutputEntity>();
    }

    //报表详细表输出的对象
    [Serializable]
    public class InvoiceBillDetailOutputEntity
    {
    /// <summary>
    /// Repeats the header's BillNumberID and BillType, so a flat list of lines can be grouped back
    /// under their headers.
    /// </summary>
    public long BillNumberID { get; set; }
    public BillType BillType { get; set; }
    public long FromBillNumberID { get; set; }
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
    /// <summary>
    /// Qty, Price and Total are non-nullable decimals, so a line without values exports 0 rather
    /// than an empty cell.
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
    /// <summary>
    /// The same name that the input rows' __RowIndex is mapped to through MapTo.
    /// </summary>
    public int ShowOrder { get; set; }
    /// <summary>
    /// ProduceDate and ValidDate are strings, so their date format is whatever the filling code
    /// writes.
    /// </summary>
    public string ProduceDate { get; set; }
    public string ValidDate { get; set; }

    }
}
