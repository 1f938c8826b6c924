/*
 * Receives a buy-back bill as a client submits it: header fields, its lines in Details, and
 * optional multi-account and user-defined data. Data-annotation attributes reject the request when
 * any of eight header values is missing. Three validator classes are attached on the class on top
 * of those attributes. CreateMapTo names BuyBackBillEntity as the target, and each element of
 * Details is a BuyBackInputDetail, which is marked the same way for BuyBackBillDetailEntity. Most
 * numeric header fields are nullable, so an omitted value arrives as null, not zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using Galbenia;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.UserParam;
using TelriDor.Web.CommonModules.Validation.UserParam;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos
{
    /// <summary>
    /// The header, detail and bill-define checks live in these three validator types, in addition
    /// to the Required and StringLength attributes on the properties below.
    /// </summary>
    [CreateMapTo(typeof(BuyBackBillEntity))]
    [Validator(typeof(BuyBackBillHeaderValidator))]
    [Validator(typeof(BuyBackBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class BuyBackBillInput : BillInputDto
    {
        /// <summary>
        /// Seeds AlertDay with 9999, so a request that leaves it out still carries 9999 rather than
        /// null. A value bound after construction replaces it.
        /// </summary>
        public BuyBackBillInput()
        {
            AlertDay = 9999;
        }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string  BillDate { get; set; }
        /// <summary>
        /// Required refuses a null, empty or whitespace-only code. StringLength allows at most 200
        /// characters, so a longer code fails with the second message.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string  BillCode { get; set; }
        public bool  IfMulAccount { get; set; }
        public List<TelriDor.Web.BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        public int?  AID { get; set; }
        /// <summary>
        /// Required on a nullable int only checks that a value was sent, so zero or a negative id
        /// still passes. The same holds for BID, EID, KOutID, DID and SID below.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int?  DealBID { get; set; }
        public string DealBName { get; set; }
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int?  BID { get; set; }
        public string  BFullName { get; set; }
        [Required(ErrorMessage = "经手人不能为空！")]
        public int?  EID { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// Unlike KOutID below, the inbound warehouse id has no Required attribute and may stay
        /// null.
        /// </summary>
        public int?  KInID { get; set; }
        [Required(ErrorMessage = "出货仓库不能为空！")]
        public int?  KOutID { get; set; }
        public string KFullName { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public int?  DID { get; set; }
        public string DFullName { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int?  SID { get; set; }
        public string SFullName { get; set; }
        public int?  CID { get; set; }
        public string CFullName { get; set; }
        public Decimal?  Rate { get; set; }
        /// <summary>
        /// Maker, CheckIndex, Reviser, Poster and the DateTime fields below are non-nullable. When
        /// a request omits them, they hold 0 or DateTime.MinValue rather than null.
        /// </summary>
        public int  Maker { get; set; }
        public string MakerName { get; set; }
        public int  CheckIndex { get; set; }
        public int  Reviser { get; set; }
        public int  Poster { get; set; }
        public DateTime  CreateDate { get; set; }
        public DateTime  LastUpdateTime { get; set; }
        public DateTime  CheckTime { get; set; }
        public DateTime  Posttime { get; set; }
        public Decimal?  TotalMoney { get; set; }
        public Decimal?  NTotalMoney { get; set; }
        public Decimal?  DiscountMoney { get; set; }
        public Decimal?  NDiscountMoney { get; set; }
        public Decimal?  ServiceDiscountMoney { get; set; }
        public Decimal?  NServiceDiscountMoney { get; set; }
        public Decimal?  TaxMoney { get; set; }
        public Decimal?  NTaxMoney { get; set; }
        public Decimal?  TotalInMoney { get; set; }
        public Decimal?  NTotalInMoney { get; set; }
        public Decimal?  IniCompleteTotal { get; set; }
        public Decimal?  IniNCompleteTotal { get; set; }
        public Decimal?  CompleteTotal { get; set; }
        public Decimal?  NCompleteTotal { get; set; }
        public Decimal?  PreferenceMoney { get; set; }
        public Decimal?  NPreferenceMoney { get; set; }
        public int?  ChargeOffBID { get; set; }
        public int?  ChargeOffType { get; set; }
        public Decimal?  ChargeOffTotal { get; set; }
        public Decimal?  NChargeOffTotal { get; set; }
        public Decimal?  TotalQty { get; set; }
        public Decimal?  Discount { get; set; }
        public Decimal?  Tax { get; set; }
        public int  Period { get; set; }
        public string  Explain { get; set; }
        public string  Comment { get; set; }
        public string  RedReason { get; set; }
        public bool  Draft { get; set; }
        public int  IfAudit { get; set; }
        public string  RedWord { get; set; }
        public bool  IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        public int?  SettleStyle { get; set; }
        public int?  SettleState { get; set; }
        public int?  PrePriceNum { get; set; }
        public int? AlertDay { get; set; }
        public int?  IsInvoiceRefer { get; set; }
        public Decimal?  InvoiceMoney { get; set; }
        public Decimal?  NInvoiceMoney { get; set; }
        public Int64?  FromBillNumberID { get; set; }
        public int?  FromBillType { get; set; }
        public bool IsLend { get; set; }
        public bool IsFromPos { get; set; }
        public int?  ATID { get; set; }
        public int?  ARAPACID { get; set; }
        public string  WayBillcode { get; set; }
        public string  ArticlesNumber { get; set; }
        public string  PackWay { get; set; }
        public int?  CarrierUnitID { get; set; }
        public string  DeliveryAddress { get; set; }
        public int  Reverser { get; set; }
        public DateTime ReverseDate { get; set; }
        public Decimal?  ARTotal { get; set; }
        public Decimal?  APTotal { get; set; }
        public Decimal?  PreARTotal { get; set; }
        public Decimal?  PreAPTotal { get; set; }
        /// <summary>
        /// The list itself has no Required attribute, so a null or empty Details is not rejected by
        /// the annotations on this property.
        /// </summary>
        public List<BuyBackInputDetail> Details { get; set; }
        public TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public bool SkipVirtualStock { get; set; }
        public string FileIDList { get; set; }
        /// <summary>
        /// Defaults to -999 when the request omits it, the same default as ImportType on
        /// BuyBackBillOutput.
        /// </summary>
        public int ImportType { get; set; } = -999;

    }
}
