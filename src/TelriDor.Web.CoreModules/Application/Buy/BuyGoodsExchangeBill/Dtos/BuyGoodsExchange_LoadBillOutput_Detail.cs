/*
 * Describes one line of a loaded goods exchange bill; BuyGoodsExchange_LoadBillOutput uses it for
 * both DetailsIn and DetailsOut. Its attribute lists BuyGoodsExchange_LoadBillEntity_Detail as the
 * mapping source, and the base BuyModules_DetailsBaseDto supplies the line fields shared with
 * other bills. The interface list on the declaration binds it to members these properties or the
 * base class must provide.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using System;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos
{
    [Galbenia.AutoMappers.CreateMapFromAttribute(new Type[] { typeof(BuyGoodsExchange_LoadBillEntity_Detail) })]
    [EntityClass(LowerCaseKey = true)]
    public class BuyGoodsExchange_LoadBillOutput_Detail : BuyModules_DetailsBaseDto, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IAgreeOn, IModel
    {
        public int RedWord { get; set; }

        public int TeamNo { get; set; }

        // All amounts here are plain Decimal, so a missing value surfaces as 0 on output, whereas
        // the matching save line leaves it null.
        public Decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public Decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public Decimal IniCompleteQTY { get; set; }

        public Decimal IniCompleteTotal { get; set; }

        public Decimal IniNCompleteTotal { get; set; }

        public Decimal CompleteQTY { get; set; }

        public Decimal CompleteTotal { get; set; }

        public Decimal NCompleteTotal { get; set; }

        public Decimal CostPrice { get; set; }

        public Decimal InvoiceQty { get; set; }

        public Decimal InvoiceFloatQty { get; set; }

        public Decimal InvoiceMoney { get; set; }

        public Decimal NInvoiceMoney { get; set; }

        public bool IsGift { get; set; }

        public long OldBillNumberID { get; set; }

        public int OldBillID { get; set; }

        public int OldBillType { get; set; }

        public bool Draft { get; set; }

        // Serial and HasSerial are both strings; this class holds them side by side without
        // checking one against the other.
        public string Serial { get; set; }

        public string HasSerial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        // VirtualstockQty is the only nullable amount on the line, so null here differs from a
        // stored quantity of 0.
        public Decimal? VirtualstockQty { get; set; }
    }
}
