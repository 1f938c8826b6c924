/*
 * Carries a price-response bill submitted from the client. It has a header class with bill-level
 * fields, fee lists and user-defined data, and a detail class, one instance per row in Details.
 * Both classes are declared as mapping sources for their entity types. The header is checked by
 * DataAnnotations attributes on its properties and by two validator types named on the class. Most
 * decimal properties convert on write: a non-null value goes through an extension that matches its
 * kind (price, quantity, total, tax, discount or unit rate) before it is stored, and reads return
 * the stored value. Because those setters skip null, assigning null there never clears an earlier
 * value; MUnitRate is the exception and turns null into 1.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos
{
    /// <summary>
    /// Declares the header as a mapping source for PriceResponseBillEntity and names
    /// PriceResponseBillInputValidator and BillDefineValidator as its validators, alongside the
    /// per-property attributes below.
    /// </summary>
    [CreateMapTo(typeof(PriceResponseBillEntity))]
    [Validator(typeof(PriceResponseBillInputValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class PriceResponseBillInput: BillInputDto {
        /// <summary>
        /// BillDate is a string, so this attribute checks only that it is present, not its format;
        /// RequiredAttribute rejects null and also an empty or whitespace-only string.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Up to 200 characters pass StringLength, so a 201-character code fails with the length
        /// message. StringLength lets null through, leaving a missing code to the Required check.
        /// </summary>
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！"), Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// The required IDs are int? so that Required can see a missing value: on a nullable int it
        /// fails only for null, and 0 passes. The name strings beside each ID are not checked
        /// against it.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        public string DealBName { get; set; }
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }
        public string BFullName { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// CID, unlike the other ID fields, carries no Required attribute, so a bill can arrive
        /// without it.
        /// </summary>
        public int? CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Any non-null Rate passes this attribute, including 0 or a negative number, and Rate is
        /// stored as given with no conversion, unlike Tax and Discount below.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// ARType, IsDone, PrePriceNum and IsStop are plain ints, so a value left out of the input
        /// becomes 0 rather than null.
        /// </summary>
        public int ARType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? IfAudit { get; set; }
        public int? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// CreateDate and BillTime are non-nullable, so an absent value becomes DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// ImportType starts at -999 rather than null, so a caller that never sets it still sends a
        /// non-null value, and a check for null alone does not show that it was left unset.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        public int IsDone { get; set; }
        public int PrePriceNum { get; set; }
        private decimal? tax;
        public decimal? Tax
        {
            get
            {
                return tax;
            }
            set
            {
                // Null is ignored rather than stored. Once Tax holds a value, assigning null later
                // leaves the earlier value in place.
                if (value != null)
                {
                    // ToTax runs on every write, so Tax reads back in converted form, not as the
                    // raw input; code that compares it with the value it assigned should convert
                    // that value the same way.
                    tax = value.Value.ToTax();
                }
            }
        }


        private decimal? discount;
        public decimal? Discount
        {
            get
            {
                return discount;
            }
            set
            {
                if (value != null)
                {
                    // Discount goes through ToDiscount rather than ToTax, so the header's two
                    // rates follow different conversions.
                    discount = value.Value.ToDiscount();
                }
            }
        }
        public DateTime BillTime { get; set; }

        /// <summary>
        /// The money bounds from PreferenceMoney through MinTotal are all stored through ToTotal.
        /// Each has an N-prefixed twin with the same rule, and the members of a pair are set
        /// independently, so nothing here keeps them consistent.
        /// </summary>
        private decimal? preferenceMoney;
        [SkipHandler]
        public decimal? PreferenceMoney
        {
            get
            {
                return preferenceMoney;
            }
            set
            {
                if (value != null)
                {
                    preferenceMoney = value.Value.ToTotal();
                }
            }
        }

        private decimal? nPreferenceMoney;
        [SkipHandler]
        public decimal? NPreferenceMoney
        {
            get
            {
                return nPreferenceMoney;
            }
            set
            {
                if (value != null)
                {
                    nPreferenceMoney = value.Value.ToTotal();
                }
            }
        }
        /// <summary>
        /// Each min/max pair is stored on its own, and nothing in this class compares a minimum
        /// with its maximum.
        /// </summary>
        private decimal? nMaxTotal;
        [SkipHandler]
        public decimal? NMaxTotal
        {
            get
            {
                return nMaxTotal;
            }
            set
            {
                if (value != null)
                {
                    nMaxTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? nMinTotal;
        [SkipHandler]
        public decimal? NMinTotal
        {
            get
            {
                return nMinTotal;
            }
            set
            {
                if (value != null)
                {
                    nMinTotal = value.Value.ToTotal();
                }
            }
        }


        private decimal? maxTotal;
        [SkipHandler]
        public decimal? MaxTotal
        {
            get
            {
                return maxTotal;
            }
            set
            {
                if (value != null)
                {
                    maxTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? minTotal;
        [SkipHandler]
        public decimal? MinTotal
        {
            get
            {
                return minTotal;
            }
            set
            {
                if (value != null)
                {
                    minTotal = value.Value.ToTotal();
                }
            }
        }


        /// <summary>
        /// The quantity bounds use ToQty instead of ToTotal, so they follow the quantity
        /// conversion, not the money one.
        /// </summary>
        private decimal? minTotalQty;
        [SkipHandler]
        public decimal? MinTotalQty
        {
            get
            {
                return minTotalQty;
            }
            set
            {
                if (value != null)
                {
                    minTotalQty = value.Value.ToQty();
                }
            }
        }

        private decimal? maxTotalQty;
        [SkipHandler]
        public decimal? MaxTotalQty
        {
            get
            {
                return maxTotalQty;
            }
            set
            {
                if (value != null)
                {
                    maxTotalQty = value.Value.ToQty();
                }
            }
        }
        /// <summary>
        /// FileIDList is a single string, not a list; this class neither splits nor parses it.
        /// </summary>
        public string FileIDList { get; set; }
        public int IsStop { get; set; }

        /// <summary>
        /// FeePayType is a non-nullable enum, so an absent value becomes the enum value 0.
        /// </summary>
        public FeePayType FeePayType { get; set; }

        /// <summary>
        /// TotalFee and NTotalFee are nullable and stored as given, without the ToTotal conversion
        /// that the header's money bounds receive.
        /// </summary>
        public decimal? TotalFee { get; set; }

        public decimal? NTotalFee { get; set; }
        /// <summary>
        /// Details has no Required attribute, so null and an empty list both pass the attributes on
        /// this class.
        /// </summary>
        public List<PriceResponseBillInputDetail> Details { get; set; }


        /// <summary>
        /// The user-defined data arrives as DTO types, while the three fee lists below hold entity
        /// types directly.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// The three fee lists carry IgnoreColumn and hold entity instances rather than DTOs.
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }


        [IgnoreColumn]
        public List<FeeAccountEntity> FeeAccount { get; set; }

        /// <summary>
        /// FeeDetails holds PriceResponseFeeDetailEntity rows, but the output class uses
        /// FeeDetailEntity under the same property name, so one list cannot be assigned to the
        /// other without converting each row.
        /// </summary>
        [IgnoreColumn]
        public List<PriceResponseFeeDetailEntity> FeeDetails { get; set; }


    }

    /// <summary>
    /// One row of Details, declared as a mapping source for PriceResponseBillDetailEntity and
    /// carrying no validation attributes of its own. It applies the header's setter rule to more
    /// fields: prices use ToPrice, quantity bounds ToQty, money bounds ToTotal, discounts
    /// ToDiscount, Tax ToTax and unit rates ToTranslateRateDecimal, and each setter except
    /// MUnitRate's skips null.
    /// </summary>
    [CreateMapTo(typeof(PriceResponseBillDetailEntity))]
    public class PriceResponseBillInputDetail {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        /// <summary>
        /// The row carries its own BillType enum and BillNumberID, separate from the From*
        /// source-bill link fields further down.
        /// </summary>
        public BillType BillType { get; set; }


        public int ID { get; set; }

        public int ARType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? PID { get; set; }
        /// <summary>
        /// SID defaults to 2 here, whereas the header's SID is a nullable required field. A row
        /// that omits SID therefore carries 2, not the header's value, and nothing in this class
        /// copies one into the other.
        /// </summary>
        public int SID { get; set; } = 2;
        public int CostingMethod { get; set; }

        /// <summary>
        /// GoodsNumber starts as an empty string instead of null, so a row built without it still
        /// holds a non-null string; the other text fields on the row start as null.
        /// </summary>
        public string GoodsNumber { get; set; } = "";
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ItemID { get; set; }
        public int? UID { get; set; }

        /// <summary>
        /// MUID and UID are nullable, but PBUsercodeID is a plain int that becomes 0 when not
        /// supplied.
        /// </summary>
        public int? MUID { get; set; }
        public int PBUsercodeID { get; set; }


        /// <summary>
        /// Row quantity bounds come in three pairs (Qty, MQty and FloatQty), all converted with
        /// ToQty, and no pair compares its min with its max.
        /// </summary>
        private decimal? maxQty;
        [SkipHandler]
        public decimal? MaxQty
        {
            get
            {
                return maxQty;
            }
            set
            {
                if (value != null)
                {
                    maxQty = value.Value.ToQty();
                }
            }
        }

        private decimal? minQty;
        [SkipHandler]
        public decimal? MinQty
        {
            get
            {
                return minQty;
            }
            set
            {
                if (value != null)
                {
                    minQty = value.Value.ToQty();
                }
            }
        }


        private decimal? maxMQty;
        [SkipHandler]
        public decimal? MaxMQty
        {
            get
            {
                return maxMQty;
            }
            set
            {
                if (value != null)
                {
                    maxMQty = value.Value.ToQty();
                }
            }
        }

        private decimal? minMQty;
        [SkipHandler]
        public decimal? MinMQty
        {
            get
            {
                return minMQty;
            }
            set
            {
                if (value != null)
                {
                    minMQty = value.Value.ToQty();
                }
            }
        }

        private decimal? maxFloatQty;
        [SkipHandler]
        public decimal? MaxFloatQty
        {
            get
            {
                return maxFloatQty;
            }
            set
            {
                if (value != null)
                {
                    maxFloatQty = value.Value.ToQty();
                }
            }
        }

        private decimal? minFloatQty;
        [SkipHandler]
        public decimal? MinFloatQty
        {
            get
            {
                return minFloatQty;
            }
            set
            {
                if (value != null)
                {
                    minFloatQty = value.Value.ToQty();
                }
            }
        }

        /// <summary>
        /// Price, NPrice and MPrice, and the discount and tax prices after them, all use ToPrice,
        /// so every price on a row reads back in the same converted form.
        /// </summary>
        private decimal? price;
        public decimal? Price
        {
            get
            {
                return price;
            }
            set
            {
                if (value != null)
                {
                    price = value.Value.ToPrice();
                }
            }
        }

        private decimal? nPrice;
        public decimal? NPrice
        {
            get
            {
                return nPrice;
            }
            set
            {
                if (value != null)
                {
                    nPrice = value.Value.ToPrice();
                }
            }
        }

        private decimal? mPrice;
        public decimal? MPrice
        {
            get
            {
                return mPrice;
            }
            set
            {
                if (value != null)
                {
                    mPrice = value.Value.ToPrice();
                }
            }
        }


        /// <summary>
        /// Row money bounds, here and in the N-, Discount-, Tax- and TaxMoney variants below, go
        /// through ToTotal, the same as the header bounds of the same names.
        /// </summary>
        private decimal? maxTotal;
        [SkipHandler]
        public decimal? MaxTotal
        {
            get
            {
                return maxTotal;
            }
            set
            {
                if (value != null)
                {
                    maxTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? minTotal;
        [SkipHandler]
        public decimal? MinTotal
        {
            get
            {
                return minTotal;
            }
            set
            {
                if (value != null)
                {
                    minTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? nMPrice;
        public decimal? NMPrice
        {
            get
            {
                return nMPrice;
            }
            set
            {
                if (value != null)
                {
                    nMPrice = value.Value.ToPrice();
                }
            }
        }


        private decimal? nMaxTotal;
        [SkipHandler]
        public decimal? NMaxTotal
        {
            get
            {
                return nMaxTotal;
            }
            set
            {
                if (value != null)
                {
                    nMaxTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? nMinTotal;
        [SkipHandler]
        public decimal? NMinTotal
        {
            get
            {
                return nMinTotal;
            }
            set
            {
                if (value != null)
                {
                    nMinTotal = value.Value.ToTotal();
                }
            }
        }

        /// <summary>
        /// Discount and NDiscount use ToDiscount like the header's Discount, while DiscountPrice
        /// and its variants are prices and use ToPrice.
        /// </summary>
        private decimal? discount;
        public decimal? Discount
        {
            get
            {
                return discount;
            }
            set
            {
                if (value != null)
                {
                    discount = value.Value.ToDiscount();
                }
            }
        }

        private decimal? nDiscount;
        public decimal? NDiscount
        {
            get
            {
                return nDiscount;
            }
            set
            {
                if (value != null)
                {
                    nDiscount = value.Value.ToDiscount();
                }
            }
        }

        private decimal? discountPrice;
        public decimal? DiscountPrice
        {
            get
            {
                return discountPrice;
            }
            set
            {
                if (value != null)
                {
                    discountPrice = value.Value.ToPrice();
                }
            }
        }

        private decimal? nDiscountPrice;
        public decimal? NDiscountPrice
        {
            get
            {
                return nDiscountPrice;
            }
            set
            {
                if (value != null)
                {
                    nDiscountPrice = value.Value.ToPrice();
                }
            }
        }

        private decimal? mDiscountPrice;
        public decimal? MDiscountPrice
        {
            get
            {
                return mDiscountPrice;
            }
            set
            {
                if (value != null)
                {
                    mDiscountPrice = value.Value.ToPrice();
                }
            }
        }


        private decimal? maxDiscountTotal;
        [SkipHandler]
        public decimal? MaxDiscountTotal
        {
            get
            {
                return maxDiscountTotal;
            }
            set
            {
                if (value != null)
                {
                    maxDiscountTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? minDiscountTotal;
        [SkipHandler]
        public decimal? MinDiscountTotal
        {
            get
            {
                return minDiscountTotal;
            }
            set
            {
                if (value != null)
                {
                    minDiscountTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? nMaxDiscountTotal;
        [SkipHandler]
        public decimal? NMaxDiscountTotal
        {
            get
            {
                return nMaxDiscountTotal;
            }
            set
            {
                if (value != null)
                {
                    nMaxDiscountTotal = value.Value.ToTotal();
                }
            }
        }

        private decimal? nMinDiscountTotal;
        [SkipHandler]
        public decimal? NMinDiscountTotal
        {
            get
            {
                return nMinDiscountTotal;
            }
            set
            {
                if (value != null)
                {
                    nMinDiscountTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? nMDiscountPrice;
        public decimal? NMDiscountPrice
        {
            get
            {
                return nMDiscountPrice;
            }
            set
            {
                if (value != null)
                {
                    nMDiscountPrice = value.Value.ToPrice();
                }
            }
        }

        /// <summary>
        /// The row's Tax uses ToTax, the same conversion as the header's Tax, but the two are
        /// separate values and neither is derived from the other here.
        /// </summary>
        private decimal? tax;
        public decimal? Tax
        {
            get
            {
                return tax;
            }
            set
            {
                if (value != null)
                {
                    tax = value.Value.ToTax();
                }
            }
        }
        private decimal? taxPrice;
        public decimal? TaxPrice
        {
            get
            {
                return taxPrice;
            }
            set
            {
                if (value != null)
                {
                    taxPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? mTaxPrice;
        public decimal? MTaxPrice
        {
            get
            {
                return mTaxPrice;
            }
            set
            {
                if (value != null)
                {
                    mTaxPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? nTaxPrice;
        public decimal? NTaxPrice
        {
            get
            {
                return nTaxPrice;
            }
            set
            {
                if (value != null)
                {
                    nTaxPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? minTaxTotal;
        [SkipHandler]
        public decimal? MinTaxTotal
        {
            get
            {
                return minTaxTotal;
            }
            set
            {
                if (value != null)
                {
                    minTaxTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? maxTaxTotal;
        [SkipHandler]
        public decimal? MaxTaxTotal
        {
            get
            {
                return maxTaxTotal;
            }
            set
            {
                if (value != null)
                {
                    maxTaxTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? nMaxTaxTotal;
        [SkipHandler]
        public decimal? NMaxTaxTotal
        {
            get
            {
                return nMaxTaxTotal;
            }
            set
            {
                if (value != null)
                {
                    nMaxTaxTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? nMinTaxTotal;
        [SkipHandler]
        public decimal? NMinTaxTotal
        {
            get
            {
                return nMinTaxTotal;
            }
            set
            {
                if (value != null)
                {
                    nMinTaxTotal = value.Value.ToTotal();
                }
            }
        }

        /// <summary>
        /// The TaxMoney bounds are amounts and use ToTotal rather than ToPrice, even though they
        /// sit among the tax prices.
        /// </summary>
        private decimal? maxTaxMoney;
        [SkipHandler]
        public decimal? MaxTaxMoney
        {
            get
            {
                return maxTaxMoney;
            }
            set
            {
                if (value != null)
                {
                    maxTaxMoney = value.Value.ToTotal();
                }
            }
        }

        private decimal? minTaxMoney;
        [SkipHandler]
        public decimal? MinTaxMoney
        {
            get
            {
                return minTaxMoney;
            }
            set
            {
                if (value != null)
                {
                    minTaxMoney = value.Value.ToTotal();
                }
            }
        }

        private decimal? nMTaxPrice;
        public decimal? NMTaxPrice
        {
            get
            {
                return nMTaxPrice;
            }
            set
            {
                if (value != null)
                {
                    nMTaxPrice = value.Value.ToPrice();
                }
            }
        }

        private decimal? nMaxTaxMoney;
        [SkipHandler]
        public decimal? NMaxTaxMoney
        {
            get
            {
                return nMaxTaxMoney;
            }
            set
            {
                if (value != null)
                {
                    nMaxTaxMoney = value.Value.ToTotal();
                }
            }
        }

        private decimal? nMinTaxMoney;
        [SkipHandler]
        public decimal? NMinTaxMoney
        {
            get
            {
                return nMinTaxMoney;
            }
            set
            {
                if (value != null)
                {
                    nMinTaxMoney = value.Value.ToTotal();
                }
            }
        }

        /// <summary>
        /// MUnitRate is the only setter that stores something for null. Null becomes 1, while a
        /// non-null value goes through ToTranslateRateDecimal. Before any assignment the field is
        /// still null.
        /// </summary>
        private decimal? mUnitRate;
        public decimal? MUnitRate
        {
            get
            {
                return mUnitRate;
            }
            set
            {
                // Example: a row submitted with MUnitRate null reads back as 1, and one submitted
                // with a value reads back as that value after ToTranslateRateDecimal.
                if (value == null)
                {
                    mUnitRate = 1;
                }
                else
                {
                    mUnitRate = value.Value.ToTranslateRateDecimal();
                }
            }
        }
        /// <summary>
        /// MUnitMsg and FloatUnitMsg are free text beside the two rates; nothing here derives them
        /// from the rate values.
        /// </summary>
        public string MUnitMsg { get; set; }
        public int? FloatUID { get; set; }
        /// <summary>
        /// FloatUnitRate uses the same conversion as MUnitRate but keeps the usual null rule, so an
        /// unset or null-assigned FloatUnitRate stays null instead of becoming 1.
        /// </summary>
        private decimal? floatUnitRate;
        public decimal? FloatUnitRate
        {
            get
            {
                return floatUnitRate;
            }
            set
            {
                if (value != null)
                {
                    floatUnitRate = value.Value.ToTranslateRateDecimal();
                }
            }
        }
        public string FloatUnitMsg { get; set; }
        public string Remarks { get; set; }
        public string StopReason { get; set; }
        public string PriceSource { get; set; }
        /// <summary>
        /// 来源单据 (流水号ID, 类型, 明细ID), saved with the row as the entity's From* links
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// FromBillType is an int, not the BillType enum used by the row itself, so comparing or
        /// assigning between them needs a cast.
        /// </summary>
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        /// <summary>
        /// IsDone, SplitId, IsStop, IsGift and GoodsCostOrder are plain ints and become 0 when not
        /// supplied.
        /// </summary>
        public int IsDone { get; set; }
        public int SplitId { get; set; }
        public int IsStop { get; set; }
        public int IsGift { get; set; }
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// The row's TotalFee and NTotalFee are non-nullable and unconverted, unlike the header's
        /// nullable fee totals, so an absent value becomes 0 rather than null.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
    }
}
