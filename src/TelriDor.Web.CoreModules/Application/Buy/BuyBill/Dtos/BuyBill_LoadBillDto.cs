/*
 * Carries a saved purchase bill back to the client when the bill is opened. It covers header
 * totals and states, accounts, shipping details, detail rows, user-defined fields, fee accounts
 * and fee details. It is declared with CreateMapFrom from BuyBill_LoadBillEntity with ScanProperty
 * set, and extends BuyModules_IndexBaseModel. Most money values come in pairs, one plain and one
 * N-prefixed, and each half of a pair is set separately. Every member is an auto-property with no
 * logic, and the collections start as null.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Common.Dtos;

using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.FrameWorks.Mapping;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(false, typeof(BuyBill_LoadBillEntity), ScanProperty = true)]
    public class BuyBill_LoadBillDto : BuyModules_IndexBaseModel
    {
        public Int32 KInID { get; set; } 
        public Int32 Poster { get; set; } 
        public Int32 WithFile { get; set; } 
        /// <summary>
        /// The DateTime members are non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime CheckTime { get; set; } 
        public DateTime Posttime { get; set; } 
        public Decimal TotalMoney { get; set; } 
        public Decimal NTotalMoney { get; set; } 
        public Decimal DiscountMoney { get; set; } 
        public Decimal NDiscountMoney { get; set; } 
        public Decimal ServiceDiscountMoney { get; set; } 
        public Decimal NServiceDiscountMoney { get; set; } 
        public Decimal TaxMoney { get; set; } 
        public Decimal NTaxMoney { get; set; } 
        public Decimal TotalInMoney { get; set; } 
        public Decimal NTotalInMoney { get; set; } 
        public Decimal IniCompleteTotal { get; set; } 
        public Decimal IniNCompleteTotal { get; set; } 
        public Decimal CompleteTotal { get; set; } 
        public Decimal NCompleteTotal { get; set; } 
        public Decimal PreferenceMoney { get; set; } 
        public Decimal NPreferenceMoney { get; set; } 
        public Int32 ChargeOffBID { get; set; } 
        public Int32 ChargeOffType { get; set; } 
        public Decimal ChargeOffTotal { get; set; } 
        public Decimal NChargeOffTotal { get; set; } 
        public Decimal TotalQty { get; set; } 
        public Decimal Discount { get; set; } 
        public Decimal Tax { get; set; } 
        public Int32 Period { get; set; } 
        public string RedReason { get; set; } 
        public bool Draft { get; set; } 
        public Int32 IfAudit { get; set; } 
        public Int32 RedWord { get; set; } 
        public bool IfYearBill { get; set; } 
        public bool IfStopMoney { get; set; } 
        public Int32 SettleStyle { get; set; } 
        public Int32 SettleState { get; set; } 
        public Int32 PrePriceNum { get; set; } 
        /// <summary>
        /// AlertDay is the only nullable integer in the header, so a missing value is null rather
        /// than 0.
        /// </summary>
        public int? AlertDay { get; set; }
        public Int32 IsInvoiceRefer { get; set; } 
        public Decimal InvoiceMoney { get; set; } 
        public Decimal NInvoiceMoney { get; set; } 
        /// <summary>
        /// FromBillNumberID and FromBillType are non-nullable here, unlike the Int64? and int?
        /// forms on BuyBillInputDetail, so a bill with no source reads 0.
        /// </summary>
        public Int64 FromBillNumberID { get; set; } 
        public Int32 FromBillType { get; set; } 
        public bool IsLend { get; set; } 
        public bool IsFromPos { get; set; } 
        public Int32 ATID { get; set; } 
        public Int32 ARAPACID { get; set; } 
        public string WayBillcode { get; set; } 
        public string ArticlesNumber { get; set; } 
        public string PackWay { get; set; } 
        public Int32 CarrierUnitID { get; set; } 
        public string CarrierunitFullname { get; set; } 
        public string DeliveryAddress { get; set; } 
        public Int32 WriteOff { get; set; } 
        public DateTime WriteOffDate { get; set; } 
        public Int32 ModifyAuditBill { get; set; }
        public int CheckIndex { get; set; }
        public string KInFullName { get; set; }
        public string ArapacidName { get; set; }
        public string PosterName { get; set; }
        public Decimal ARTotal { get; set; }
        public Decimal APTotal { get; set; }
        public Decimal PreARTotal { get; set; }
        public Decimal PreAPTotal { get; set; }
        public Decimal ArapBalance { get; set; }
        /// <summary>
        /// MultAType, Details, UserDefineDetail, UserDefineFeeAccount, FeeAccount and FeeDetails
        /// are not initialised and stay null until assigned. Readers need a null check before
        /// enumerating them.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// BillIndexState is the only member marked ScanPropertyMap, and it pairs with the
        /// class-level ScanProperty = true.
        /// </summary>
        [ScanPropertyMap]
        public ModifyAuditBillIndexStateDto BillIndexState { get; set; }
        public List<BuyBillDetail> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        /// <summary>
        /// AparBalance is a separate property from ArapBalance, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public decimal AparBalance { get; set; }
        public Int32 GridType { get; set; }
        /// <summary>
        /// The fee totals are decimal?, unlike the other header money fields, so an absent fee is
        /// null rather than 0.
        /// </summary>
        public decimal? TotalFee { get; set; }
        public decimal? NTotalFee { get; set; }
        public decimal? FeeTotalInMoney { get; set; }
        public decimal? NFeeTotalInMoney { get; set; }
        public decimal? ShareFee { get; set; }
        public decimal? NShareFee { get; set; }
        public bool IfLoadBill { get; set; }
        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity> FeeDetails { get; set; }
        /// <summary>
        /// Starts at -999, the same starting value as BuyBillWithOrderBillDto.ImportType.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
