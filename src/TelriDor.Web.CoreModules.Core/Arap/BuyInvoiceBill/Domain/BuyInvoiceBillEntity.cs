/*
 * Holds a purchase invoice bill's header and lines as they are passed to
 * BuyInvoiceBillDomainService.Save. Save writes the header fields through the insert or update
 * procedure, the Details list through the detail procedure, and the user-defined values through
 * the custom-column save.
 */
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    public class BuyInvoiceBillEntity
    {
        /// <summary>
        /// Zero or less marks a new bill, and Save replaces it with the ID returned by the header
        /// insert.
        /// </summary>
        public long BillNumberID { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int InvoiceType { get; set; }
        public string InvoiceCode { get; set; }

        public int ARAPACID { get; set; }
        public bool IsIni { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        /// <summary>
        /// Save does not send Maker, Reviser, Auditor or LastUpdateTime; it uses the session EID,
        /// CheckerId and the current time instead.
        /// </summary>
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string CheckTime { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TaxTotalMoney { get; set; }
        public int SID { get; set; }
        public decimal OtherTotal { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }

        public bool Draft { get; set; }

        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NTaxTotalMoney { get; set; }
        public int DealBID { get; set; }
        public int Auditor { get; set; }
        public int CheckerId { get; set; }
        public int IfYearBill { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Starts empty rather than null, because setting it to null makes the detail save throw.
        /// </summary>
        public List<BuyInvoiceBillDetailEntity> Details = new List<BuyInvoiceBillDetailEntity>();
    }
}
