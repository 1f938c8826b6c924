/*
 * Shapes a loaded goods exchange bill for the response. It holds header amounts and states,
 * multi-account rows in MultAType, two line lists DetailsIn and DetailsOut of
 * BuyGoodsExchange_LoadBillOutput_Detail, and user-defined header and line data. The class
 * attribute lists BuyGoodsExchange_LoadBillEntity as the type it is mapped from, and the base
 * BuyModules_IndexBaseDto adds further header members. Unlike the save input, amounts here are
 * plain Decimal and ids plain int, so an absent value reads as 0, and dates read as
 * DateTime.MinValue, never as null.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos
{
    /// <summary>
    /// Mapping runs from BuyGoodsExchange_LoadBillEntity into this class, the reverse direction of
    /// the CreateMapTo used on the save input.
    /// </summary>
    [Galbenia.AutoMappers.CreateMapFromAttribute(new Type[] { typeof(BuyGoodsExchange_LoadBillEntity) })]
    [EntityClass(LowerCaseKey = true)]
    public class BuyGoodsExchange_LoadBillOutput : BuyModules_IndexBaseDto
    {
        public int KInID { get; set; }

        public int KOutID { get; set; }

        public int Poster { get; set; }

        public int WithFile { get; set; }

        // CheckTime, Posttime and WriteOffDate are non-nullable DateTime, so an unset date appears
        // as DateTime.MinValue and cannot be told apart from a real one by a null check.
        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        // Each header amount has an N-prefixed twin, as on the lines; both are stored as delivered
        // and neither is computed from the other here.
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

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public Decimal ChargeOffTotal { get; set; }

        public Decimal NChargeOffTotal { get; set; }

        public Decimal TotalQty { get; set; }

        public Decimal Discount { get; set; }

        public Decimal Tax { get; set; }

        public int Period { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public bool IfYearBill { get; set; }

        public bool IfStopMoney { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        public int PrePriceNum { get; set; }

        // AlertDay is the only nullable scalar in this class, so it alone can report "no value"
        // rather than 0.
        public int? AlertDay { get; set; }

        public int IsInvoiceRefer { get; set; }

        public Decimal InvoiceMoney { get; set; }

        public Decimal NInvoiceMoney { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillType { get; set; }

        public bool IsLend { get; set; }

        public bool IsFromPos { get; set; }

        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        public string WayBillcode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        public int CarrierUnitID { get; set; }

        public string CarrierunitFullname { get; set; }

        public string DeliveryAddress { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }

        public string KInFullName { get; set; }

        public string KOutFullName { get; set; }

        public string ArapacidName { get; set; }

        public string PosterName { get; set; }

        public string AuditorName { get; set; }

        // None of the list properties has an initializer, so each is null until assigned; callers
        // that iterate them must allow for that.
        public List<ATypeDetailEntity> MultAType { get; set; }

        // DetailsIn and DetailsOut share one line type, so the list a line sits in is what tells
        // the two directions apart.
        public List<BuyGoodsExchange_LoadBillOutput_Detail> DetailsIn { get; set; }

        public List<BuyGoodsExchange_LoadBillOutput_Detail> DetailsOut { get; set; }

        // The user-defined members use the entity types here, while the save input uses the Dto
        // types of the same name stem.
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        public int GridType { get; set; }

        // The initializer makes a newly built output report -999 unless something overwrites it,
        // rather than the int default of 0.
        public int ImportType { get; set; } = -999;
    }
}
