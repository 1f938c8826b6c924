/*
 * Receives a goods exchange bill to save. It carries header fields, multi-account rows, two line
 * lists DetailsIn and DetailsOut of BuyGoodsExchangeBillInputDetail, user-defined data and
 * processing flags. The class attribute lists BuyGoodsExchange_SaveBillEntity as its mapping
 * target. Validation is declared in two layers: DataAnnotations Required on the key header fields,
 * and three ValidatorAttribute types for the header, the lines and the bill definition. Key ids
 * are nullable, so a Required check can tell a missing value from a supplied one.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos
{
    [Galbenia.AutoMappers.CreateMapToAttribute(new Type[1]
    {
    typeof (BuyGoodsExchange_SaveBillEntity)
    })]
    [ValidatorAttribute(typeof(BuyGoodsExchangeBillHeaderValidator))]
    [ValidatorAttribute(typeof(BuyGoodsExchangeBillDetailValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    public class BuyGoodsExchange_SaveBillInput : BillEntityDto
    {
        public long BillNumberId { get; set; }

        // Required on a string fails for null, empty or whitespace-only text, because
        // AllowEmptyStrings defaults to false. For example, "   " fails while any non-blank text
        // passes; the date format itself is not checked.
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        // BillType is a non-nullable enum, so a request without it yields the enum's zero value.
        public BillType BillType { get; set; }

        public bool IfMulAccount { get; set; }

        public int? AID { get; set; }

        public string AFullName { get; set; }

        // Required on an int? rejects only null: DealBID = 0 or -1 passes this check, so any range
        // rule has to come from the validators.
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }

        public string DealBName { get; set; }

        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }

        public string BFullName { get; set; }

        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        public string EFullName { get; set; }

        // KInID and KOutID are each required, but nothing here compares them, so the same id in
        // both passes this check.
        [Required(ErrorMessage = "入库仓库不能为空！")]
        public int? KInID { get; set; }

        public string KInFullName { get; set; }

        [Required(ErrorMessage = "出库仓库不能为空！")]
        public int? KOutID { get; set; }

        public string KOutFullName { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        public string DFullName { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? CID { get; set; }

        public string CFullName { get; set; }

        public Decimal? Rate { get; set; }

        // Maker is a plain int without Required, so an omitted value silently becomes 0.
        public int Maker { get; set; }

        public string MakerName { get; set; }

        public int? Reviser { get; set; }

        public string ReviserName { get; set; }

        public int? Poster { get; set; }

        public string PosterName { get; set; }

        // These DateTime fields are non-nullable, so an omitted value arrives as DateTime.MinValue
        // and passes without any check.
        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public Decimal? TotalMoney { get; set; }

        public Decimal? NTotalMoney { get; set; }

        public Decimal? DiscountMoney { get; set; }

        public Decimal? NDiscountMoney { get; set; }

        public Decimal? ServiceDiscountMoney { get; set; }

        public Decimal? NServiceDiscountMoney { get; set; }

        public Decimal? TaxMoney { get; set; }

        public Decimal? NTaxMoney { get; set; }

        public Decimal? TotalInMoney { get; set; }

        public Decimal? TotalExMoney { get; set; }

        public Decimal? NTotalInMoney { get; set; }

        public Decimal? IniCompleteTotal { get; set; }

        public Decimal? IniNCompleteTotal { get; set; }

        public Decimal? CompleteTotal { get; set; }

        public Decimal? NCompleteTotal { get; set; }

        public Decimal? PreferenceMoney { get; set; }

        public Decimal? NPreferenceMoney { get; set; }

        public int? ChargeOffBID { get; set; }

        public int? ChargeOffType { get; set; }

        public Decimal? ChargeOffTotal { get; set; }

        public Decimal? NChargeOffTotal { get; set; }

        public Decimal? TotalQty { get; set; }

        public Decimal? Discount { get; set; }

        // Tax is plain Decimal while Discount beside it is nullable, so a missing tax reads as 0
        // but a missing discount stays null.
        public Decimal Tax { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public bool IfYearBill { get; set; }

        public bool IsIni { get; set; }

        public bool IfStopMoney { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        public int PrePriceNum { get; set; }

        public int? AlertDay { get; set; }

        public int? IsInvoiceRefer { get; set; }

        public Decimal? InvoiceMoney { get; set; }

        public Decimal? NInvoiceMoney { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillType { get; set; }

        public bool IsLend { get; set; }

        public bool IsFromPos { get; set; }

        public int? ATID { get; set; }

        public int? ARAPACID { get; set; }

        public string WayBillcode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        public int? CarrierUnitID { get; set; }

        public string DeliveryAddress { get; set; }

        public int? WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }

        public int CheckIndex { get; set; }

        public List<ATypeDetailEntity> MultAType { get; set; }

        // Neither line list is initialized or marked Required, so an omitted list is null rather
        // than empty.
        public List<BuyGoodsExchangeBillInputDetail> DetailsIn { get; set; }

        public List<BuyGoodsExchangeBillInputDetail> DetailsOut { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        // Defaults to false when omitted, so the virtual stock step is skipped only when a caller
        // sends true.
        public bool SkipVirtualStock { get; set; }

        // File ids travel as one string, and this class neither splits nor checks it.
        public string FileIDList { get; set; }

        // As on the load output, the initializer gives -999 to any input built without this field,
        // rather than 0.
        public int ImportType { get; set; } = -999;
    }
}
