/*
 * Plain data holders for an ask-price bill: a header entity with a list of detail rows, plus
 * custom-field entities. AskPriceBillDomainService reads header fields into its index procedures
 * and the details into the row table. After an insert it writes BillNumberId back onto the header.
 * Several properties, such as the display names, CreateDate, RequestDate and BillTime, are not
 * read by that save path.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    using System;
    using System.Collections.Generic;
    using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
    using TelriDor.Web.Models;

    public class AskPriceBillEntity
    {
        /// <summary>
        /// -1 marks a new bill. After an insert, the save replaces it with the id returned by the
        /// procedure.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// The date is kept as text and passed unchanged to the index procedures and the seed save.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }

        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// Maker is sent only when inserting. On update the save sends the session's EID as Reviser
        /// and ignores this Reviser property.
        /// </summary>
        public int Maker { get; set; }
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }

        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }

        public decimal TotalQty { get; set; }

        public int CID { get; set; }
        public decimal RATE { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }

        public int Period { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int IfAudit { get; set; }
        public DateTime RequestDate { get; set; }
        public bool IfBargainOn { get; set; }
        public DateTime BillTime { get; set; }
        public string StartDate { get; set; }
        public string ExpiryDate { get; set; }

        /// <summary>
        /// The save requires a non-null list and turns each item into one table row in list order.
        /// </summary>
        public List<AskPriceBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Callers that never set ImportType send -999 to both index procedures.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    public class AskPriceBillDetailEntity
    {
        public int __RowIndex { get; set; }
        /// <summary>
        /// The save ignores this and uses the header's BillNumberId for every row.
        /// </summary>
        public long BillNumberID { get; set; }
        public int ID { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; } = string.Empty;
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// The save ignores the row's SID and writes the header SID.
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int RedWord { get; set; }
        public int UID { get; set; }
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
        /// <summary>
        /// The save does not read this flag and instead derives it from whether MUID equals UID.
        /// </summary>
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
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// The save ignores this value and numbers rows from 1 in list order.
        /// </summary>
        public int ShowOrder { get; set; }
        public decimal UseQty { get; set; }
        /// <summary>
        /// The save always writes true for this column, so the value set here has no effect.
        /// </summary>
        public bool Draft { get; set; }
        public string PriceSource { get; set; }
        public BillType BillType { get; set; }
        public string StartDate { get; set; }
        public string ExpiryDate { get; set; }
    }
}
