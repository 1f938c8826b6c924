/*
 * Carries a sale send bill's header fields and its detail lines to WtSendBillDomainService, which
 * sends most header fields to the index procedures and copies some of them onto each detail row.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain
{
    using TelriDor.Web.Models;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// 实体类
    /// </summary>
    public class WtSendBillEntity
    {
        /// <summary>
        /// -1 means no index row exists yet; saving a new bill replaces it with the id returned by
        /// the insert.
        /// </summary>
        public long BillNumberId { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        /// <summary>
        /// Sent as-is to the index procedures and as its integer value when posting.
        /// </summary>
        public BillType BillType { get; set; }

        public int BID { get; set; }

        public int DealBID { get; set; }

        public int EID { get; set; }

        public int KOutID { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public int CID { get; set; }

        public decimal Rate { get; set; }

        public int Maker { get; set; }

        /// <summary>
        /// Not read by the index update, which takes the reviser from the session user.
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// Not read by posting, which passes the session user as poster.
        /// </summary>
        public int Poster { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal DiscountMoney { get; set; }

        public decimal NDiscountMoney { get; set; }

        public decimal ServiceDiscountMoney { get; set; }

        public decimal NServiceDiscountMoney { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public decimal NChargeOffTotal { get; set; }

        public decimal TotalQty { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        /// <summary>
        /// Ignored by the index insert, which always creates a draft, but copied onto every detail
        /// row.
        /// </summary>
        public Boolean Draft { get; set; }

        public int IfAudit { get; set; }

        public int ImportType { get; set; } = -999;

        public int RedWord { get; set; }

        public bool IfYearBill { get; set; }

        /// <summary>
        /// Sent to the index update, to quantity processing and onto each detail row; the index
        /// insert does not send it.
        /// </summary>
        public bool IsIni { get; set; }

        public bool IfStopMoney { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        /// <summary>
        /// Only the index update sends this value.
        /// </summary>
        public int PrePriceNum { get; set; }

        public int IsInvoiceRefer { get; set; }

        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillType { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public decimal ARTotal { get; set; }

        public decimal APTotal { get; set; }

        public decimal PreARTotal { get; set; }

        public decimal PreAPTotal { get; set; }

        public int ModifyAuditBill { get; set; }

        public int CheckIndex { get; set; }

        /// <summary>
        /// Each entry becomes one detail row, in list order; the list must not be null when saving.
        /// </summary>
        public List<WtSendBillEntityDetail> Details { get; set; }
    }
}
