/*
 * Holds one bill as a flat set of settable properties: header identifiers, user stamps,
 * timestamps, paired amounts and status flags, plus lists of detail rows, account-type entries and
 * user-defined detail rows. No member computes or checks anything. Totals such as TotalMoney or
 * TotalQty agree with Details only if the code that fills the object keeps them in step.
 */
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public class BuyBillEntity
    {
        /// <summary>
        /// Detail rows carry a BillNumberId of the same long type, while cross-bill references such
        /// as FromBillNumberID are int.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// The bill date is kept as text rather than DateTime, so its format and any parsing are
        /// left to whoever sets and reads it.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }

        public BillType BillType { get; set; }
        public bool IfMulAccount { get; set; }
        public int AID { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int EID { get; set; }
        public int KInID { get; set; }
        public int DID { get; set; }
        public int SID { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        /// <summary>
        /// None of these DateTime stamps is nullable, so one that was never assigned reads
        /// DateTime.MinValue rather than null; a check for a bill not yet checked or posted must
        /// test for that value.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Amounts come in pairs, and the load entity's comments describe the N-prefixed member as
        /// the foreign-currency one; nothing here converts between them with Rate.
        /// </summary>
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
        public bool Draft { get; set; }
        /// <summary>
        /// Declared as the IfAuditStatus enum, whereas the load entity declares IfAudit as int, so
        /// copying between the two types needs a cast.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int PrePriceNum { get; set; }
        public int AlertDay { get; set; }
        public int IsInvoiceRefer { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public bool IsLend { get; set; }
        public bool IsFromPos { get; set; }
        public int IsImport { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }

        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        public string DeliveryAddress { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public int ModifyAuditBill { get; set; }
        public int CheckIndex { get; set; }

        /// <summary>
        /// 导入标识 -999 导入数据 >=19 详情列表世界行数量
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// These lists and UserDefineIndex have no initializer, so they stay null until assigned;
        /// code that enumerates Details or MultAType must handle null as well as empty.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public List<BuyBillEntityDetail> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 单据附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
    }
}
