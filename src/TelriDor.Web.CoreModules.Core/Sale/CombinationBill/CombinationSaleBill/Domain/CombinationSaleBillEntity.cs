/*
 * Holds a whole combination sale bill: header values with their amounts and timestamps, plus the
 * two row lists DetailsCombination and Details and the UserDefineIndex and UserDefineDetail
 * values. Like its row types, it consists only of auto-properties. Header totals such as
 * TotalMoney or TotalQty are not summed from the rows here and must be set by whoever fills the
 * object. Every list property starts null until assigned, the DateTime properties start at
 * DateTime.MinValue, and AlertDay and ImportType have explicit non-zero defaults.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    public class CombinationSaleBillEntity
    {
        /// <summary>
        /// BillNumberId is a long here and on both row types, so it can be copied onto each row
        /// without a cast.
        /// </summary>
        public long BillNumberId { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        public int SID { get; set; }

        public string SFullName { get; set; }

        public int KOutID { get; set; }

        public string KOutFullName { get; set; }

        /// <summary>
        /// BillDate is a string, while CreateDate, LastUpdateTime and the other timestamps below
        /// are DateTime, so BillDate is neither parsed nor checked here.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }
        public int Maker { get; set; }

        public string MakerName { get; set; }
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

        /// <summary>
        /// TotalQty and the money totals around it are plain properties. Nothing sums Details or
        /// DetailsCombination into them, so they drift from the rows if rows change after the
        /// totals are set.
        /// </summary>
        public decimal TotalQty { get; set; }

        public string WayBillcode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        /// <summary>
        /// IfMulAccount and MultAType are independent. MultAType starts null even when IfMulAccount
        /// is true, so code that reads the list has to allow for null.
        /// </summary>
        public bool IfMulAccount { get; set; }

        public List<ATypeDetailEntity> MultAType { get; set; }
        public int VipId { get; set; }
        public int FromBillNumberID { get; set; }

        public int FromBillType { get; set; }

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

        public int RedWord { get; set; }

        /// <summary>
        /// These DateTime properties are not nullable, so one left unset holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public int CarrierUnitID { get; set; }

        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// InvoiceMoney and NInvoiceMoney are nullable here, unlike the invoice amounts on each
        /// row, so null and 0 are distinct states on the bill.
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        public decimal? NInvoiceMoney { get; set; }


        public int IfAudit { get; set; }


        public int Period { get; set; }

        public string DeliveryAddress { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// Defaults to 9999 rather than null, so a bill built without setting it reports 9999; it
        /// is null only if a caller assigns null.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;

        public string PayTag { get; set; }

        //批量单据 导入的额外参数（来源的msdn号，套装）
        public int BeforePromoteBillnumberId { get; set; }

        /// <summary>
        /// DetailsCombination and Details have no initializer and stay null until assigned. Adding
        /// a row to a new bill without first creating the list throws a NullReferenceException.
        /// </summary>
        public List<CombinationSaleBillDetailCombineEntity> DetailsCombination { get; set; }

        public List<CombinationSaleBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Starts at -999 instead of 0, so a bill that never had ImportType set can be told apart
        /// from one set to 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// SkipVirtualStock is a plain bool that starts false, and nothing in this class reads it.
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// SettleStyle and SettleState are nullable with no default, so both start null, unlike
        /// AlertDay above.
        /// </summary>
        public int? SettleStyle { get; set; }

        public int? SettleState { get; set; }


    }
}
