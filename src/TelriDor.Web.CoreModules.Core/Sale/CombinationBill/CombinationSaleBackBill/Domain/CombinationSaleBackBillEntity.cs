/*
 * Holds one bill header together with its lines: two lists of line records, DetailsCombination and
 * Details, plus user-defined index and detail data and optional multiple-account entries. Like the
 * line types, it has no methods, so filling, totalling and checking the values all happen in
 * whatever code builds or reads it. None of the lists has an initializer, so each stays null until
 * assigned, and readers must allow for null as well as for empty lists.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain
{
    public class CombinationSaleBackBillEntity
    {
        public long BillNumberId { get; set; }
        public bool IsIni { get; set; }
        /// <summary>
        /// BillType uses the BillType type, while FromBillType here and on both line types is a
        /// plain int.
        /// </summary>
        public BillType BillType { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int KInID { get; set; }
        public string KInFullName { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int Maker { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Header totals such as TotalMoney, TotalQty and TaxMoney are stored, not computed from
        /// Details or DetailsCombination. They match the line sums only if the caller keeps them
        /// so.
        /// </summary>
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal Tax { get; set; }
        public decimal Discount { get; set; }
        public decimal Rate { get; set; }
        public int ARAPACID { get; set; }
        public int Atid { get; set; }
        public decimal TotalQty { get; set; }
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        /// <summary>
        /// IfMulAccount and MultAType are separate members. Setting the flag does not create the
        /// list, which stays null until assigned.
        /// </summary>
        public bool IfMulAccount { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }
        public int VipId { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        /// <summary>
        /// ImportType starts at -999 instead of 0 when not set, so a 0 can be told apart from an
        /// unassigned value.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public decimal DiscountMoney { get; set; }
        public decimal NDiscountMoney { get; set; }
        public decimal ServiceDiscountMoney { get; set; }
        public decimal NServiceDiscountMoney { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        public bool Draft { get; set; }
        public int ModifyAuditBill { get; set; }
        public int CheckIndex { get; set; }
        public string RedReason { get; set; }
        public int WriteOff { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        /// <summary>
        /// RedWord is an int on the header but a string on both line types, so its value cannot be
        /// copied between them without conversion.
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// These DateTime members are not nullable, so an unset one holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public int CarrierUnitID { get; set; }
        public int IsInvoiceRefer { get; set; }
        /// <summary>
        /// InvoiceMoney and NInvoiceMoney are nullable here, so null and 0 are distinct values. On
        /// the line types the same names are plain decimals.
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public int IfAudit { get; set; }
        public int Period { get; set; }
        public string DeliveryAddress { get; set; }
        public int PrePriceNum { get; set; }
        /// <summary>
        /// AlertDay is nullable but starts at 9999, so it is null only when a caller assigns null
        /// explicitly.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        public List<CombinationSaleBackBillDetailCombinationEntity> DetailsCombination { get; set; }
        public List<CombinationSaleBackBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int? SettleStyle { get; set; }
        /// <summary>
        /// 结算状态
        /// </summary>
        public int? SettleState { get; set; }
    }
}
