/*
 * Carries one detail line of a buy-back bill out to callers, and is the element type of
 * BuyBackBillOutput.Details. The CreateMapFrom attribute names BuyBackBillDetailOutputEntity as
 * its source. It adds return-line fields such as cost, completion, invoice and serial values on
 * top of BuyModules_DetailsBaseDto.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using Galbenia;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using Galbenia.AutoMappers;
using TelriDor.Web.CommonModules.UserParam;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos
{
    /// <summary>
    /// Besides the base DTO, the class implements three bill interfaces, one of them generic over
    /// int, so code typed against any of those interfaces can take these rows.
    /// </summary>
    [CreateMapFrom(typeof(BuyBackBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyBackBillDetailOutput : BuyModules_DetailsBaseDto, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>
    {
        public int TeamNo{ get; set;}
        public int OldBillID{ get; set;}
        public long OldBillNumberID{ get; set;}
        public int OldBillType{ get; set;}
        public decimal InputCostPrice{ get; set;}
        public int GoodsCostOrder{ get; set;}
        public string RedWord{ get; set;}
        public string GoodsNumber{ get; set;}
        public string ProduceDate{ get; set;}
        public string ValidDate{ get; set;}
        public decimal GoodsCostPrice{ get; set;}
        public bool IsInputCostPrice{ get; set;}
        public decimal IniCompleteQTY{ get; set;}
        public decimal IniCompleteTotal{ get; set;}
        public decimal IniNCompleteTotal{ get; set;}
        public decimal CompleteQTY{ get; set;}
        public decimal CompleteTotal{ get; set;}
        public decimal NCompleteTotal{ get; set;}
        public int SID{ get; set;}
        public decimal CostPrice{ get; set;}
        public decimal InvoiceQty{ get; set;}
        public decimal InvoiceFloatQty{ get; set;}
        public decimal InvoiceMoney{ get; set;}
        public decimal NInvoiceMoney{ get; set;}
        public int IfInvoice{ get; set;}
        public bool IsGift{ get; set;}
        public int PriceStyle{ get; set;}
        public bool Draft{ get; set;}
        public string Serial{ get; set;}
        public string HasSerial{ get; set;}
        public string Remarks1{ get; set;}
        public string Remarks2{ get; set;}
        /// <summary>
        /// The only nullable value on this type, so a missing virtual stock quantity reaches the
        /// caller as null rather than zero.
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
    }
}
