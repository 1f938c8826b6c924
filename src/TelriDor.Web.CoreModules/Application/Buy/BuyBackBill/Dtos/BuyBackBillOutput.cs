/*
 * Returns a buy-back bill to callers with its header totals, state flags and display names, its
 * lines in Details as BuyBackBillDetailOutput, and any multi-account rows. CreateMapFrom names
 * BuyBackBillOutputEntity as the source. The type adds header fields to BuyModules_IndexBaseModel.
 * Unlike BuyBackBillInput, every value type here except AlertDay is non-nullable, so a missing
 * source value shows as 0, false or DateTime.MinValue rather than null.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using Galbenia.AutoMappers;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos
{
    [CreateMapFrom(typeof(BuyBackBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyBackBillOutput : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// The only nullable field here, matching the nullable AlertDay on BuyBackBillInput, whose
        /// constructor seeds it with 9999.
        /// </summary>
        public int? AlertDay { get; set; }
        public int KInID { get; set; }
        public int KOutID { get; set; }
        public int Poster { get; set; }
        public int WithFile { get; set; }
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
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// RedWord is an int here, while BuyBackBillInput and both detail DTOs carry it as a
        /// string, so code that moves it between them must convert it.
        /// </summary>
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// SettleStyle, SettleState and PrePriceNum are strings here but nullable ints on
        /// BuyBackBillInput.
        /// </summary>
        public string SettleStyle { get; set; }
        public string SettleState { get; set; }
        public string PrePriceNum { get; set; }
        public int IsInvoiceRefer { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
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
        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }
        /// <summary>
        /// ArapBalance and AparBalance have no counterpart on BuyBackBillInput and appear only on
        /// this output type.
        /// </summary>
        public decimal ArapBalance { get; set; }
        public decimal AparBalance { get; set; }
        public int CheckIndex { get; set; }
        public string KOutFullName { get; set; }
        public string ArapacidName { get; set; }
        public string PosterName { get; set; }
        public string AuditorName { get; set; }
        public List<BuyBackBillDetailOutput> Details { get; set; }
        public List<TelriDor.Web.BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        public int GridType { get; set; }
        /// <summary>
        /// Same -999 default as on the input, so an instance whose ImportType is never assigned
        /// reports -999 rather than 0.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
