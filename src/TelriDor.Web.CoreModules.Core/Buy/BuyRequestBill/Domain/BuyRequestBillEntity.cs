/*
 * Holds the data of a purchase request bill: a header class and a detail-line class, both plain
 * property bags. BuyRequestBillDomainService reads the header fields into its index procedures and
 * copies each detail line into a row of the detail table, taking BillNumberId, SID, ShowOrder and
 * IsBaseUnitID from the header or from computed values, not from the line.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    public class BuyRequestBillEntity
    {
        public BuyRequestBillEntity()
        {
            
        }

        #region 基础字段
        /// <summary>
        /// -1 tells the service to insert a new bill; after the insert the service overwrites it
        /// with the id the database returns.
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// Dates are kept as strings and passed to the procedures in that form.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public string Comment { get; set; }

        public int DID { get; set; }

        public int EID { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public decimal TotalQty { get; set; }

        public decimal TotalMoney { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public int SID { get; set; }

        public int IfAudit { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public string RequestDate { get; set; }

        public DateTime CheckTime { get; set; }

        public bool IsStop { get; set; }

        public DateTime BillTime { get; set; }

        /// <summary>
        /// Must be non-null when saving; the service loops over it without a null check.
        /// </summary>
        public List<BuyRequestBillDetailEntity> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Defaults to -999 when the caller does not set it, and is sent as is with both the insert
        /// and the update.
        /// </summary>
        public int ImportType { get; set; } = -999;
        #endregion
    }


    /// <summary>
    /// One line of the bill. The service writes the header's BillNumberId and SID into the detail
    /// rows, not this line's own values.
    /// </summary>
    public class BuyRequestBillDetailEntity
    {
        public int __RowIndex { get; set; }

        public long BillNumberId { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string Remarks { get; set; }

        public int ID { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// The service stores an empty or null value as null, not as an empty string; OrderDate is
        /// handled the same way.
        /// </summary>
        public string RequestDate { get; set; }

        public int RedWord { get; set; }

        public string OrderDate { get; set; }

        public int BID { get; set; }

        public string FeedBack { get; set; }

        public int State { get; set; }

        public int EID { get; set; }

        public int BID2 { get; set; }

        public decimal ComparePrice { get; set; }

        public decimal CompareDiscount { get; set; }

        public int UID { get; set; }

        public decimal Qty { get; set; }

        public decimal Price { get; set; }

        public decimal NPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Discount { get; set; }

        /// <summary>
        /// Starts at 1 rather than 0, so a line that never sets it sends 1.
        /// </summary>
        public decimal DiscountPrice { get; set; } = 1M;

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
        /// Ignored when saving; the service writes 1 or 0 by comparing MUID with UID.
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        public decimal MQty { get; set; }

        /// <summary>
        /// Starts at 1, so a line without an explicit rate sends 1.
        /// </summary>
        public decimal MUnitRate { get; set; } = 1M;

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
        /// Overwritten on save by the line's position in Details, counting from 1.
        /// </summary>
        public int ShowOrder { get; set; }

        public string PriceSource { get; set; }

        public decimal RequestQty { get; set; }

        public decimal OrderQty { get; set; }

        public decimal SendQty { get; set; }

        /// <summary>
        /// An int here, while the header's IsStop is a bool; each is sent to its own procedure as
        /// given.
        /// </summary>
        public int IsStop { get; set; }

        public BillType BillType { get; set; }

        public string FullName { get; set; } = string.Empty;
    }
}
