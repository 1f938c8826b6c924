/*
 * Carries a sale invoice bill from the client into SaleInvoiceBillAppService.Save as a header plus
 * a list of detail rows. The attributes on SaleInvoiceBillInput tie it to a map into
 * SaleInvoiceBillEntity and to three validators, and DataAnnotations Required marks the header
 * fields that must be present. Save checks IsValid first. It then rewrites Comment and the
 * quantity and money totals from the rows, and maps the whole object, rows included, into the
 * entity for the domain service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos
{

    /// <summary>
    /// Save registers attribute-driven maps for this type and for SaleInvoiceBillDetailInput before
    /// mapping to SaleInvoiceBillEntity. The header, detail and bill-define validators listed here
    /// run alongside the Required checks below.
    /// </summary>
    [CreateMapTo(typeof(SaleInvoiceBillEntity))]
    [Validator(typeof(SaleInvoiceBillHeaderValidator))]
    [Validator(typeof(SaleInvoiceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SaleInvoiceBillInput : BillEntityDto
    {
        public long BillNumberID { get; set; }

        /// <summary>
        /// Under the standard Required rule, a null, empty or whitespace-only string fails, so both
        /// the date and the code must be sent as text.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int InvoiceType { get; set; }
        public string InvoiceCode { get; set; }
        /// <summary>
        /// Replaced in Save when empty: AutoCreateComment either builds a summary from the first
        /// row or returns an empty string, so a null Comment never reaches the entity.
        /// </summary>
        public string Comment { get; set; }
        public string Explain { get; set; }

        /// <summary>
        /// On a nullable int, Required fails only when the value is null, so any number, including
        /// zero, passes; this holds alike for DealBID, BID, EID, DID and SID.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        /// <summary>
        /// Used together with EFullName and the first row's FullName to build Comment when none is
        /// given.
        /// </summary>
        public string DealBName { get; set; }

        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }
        public string BFullName { get; set; }

        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }
        public int? Maker { get; set; }
        public int? Reviser { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public decimal? Tax { get; set; }
        /// <summary>
        /// TotalQty, TotalMoney and NTotalMoney are reset and recomputed from Details on save, so
        /// whatever the client sends for them is discarded. Tax, TaxTotalMoney and the other totals
        /// pass through unchanged.
        /// </summary>
        public decimal? TotalQty { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? TaxTotalMoney { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public decimal? OtherTotal { get; set; }
        public int? CID { get; set; }
        public string CFullName { get; set; }
        public decimal? Rate { get; set; }
        public decimal? NTotalMoney { get; set; }
        public decimal? NTotalInMoney { get; set; }
        public decimal? NTaxTotalMoney { get; set; }
        public int? Auditor { get; set; }
        public int? CheckerId { get; set; }

        public int? IfYearBill { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// A public field, not a property, that starts as an empty list. Save reads Details[0]
        /// unconditionally, so an empty list raises an exception, which Save turns into a failed
        /// result.
        /// </summary>
        public List<SaleInvoiceBillDetailInput> Details = new List<SaleInvoiceBillDetailInput>();
    }

    [CreateMapTo(typeof(SaleInvoiceBillDetailEntity))]

    public class SaleInvoiceBillDetailInput
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// The first row's FullName is the item name placed in the auto-built Comment.
        /// </summary>
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public string IsCombined { get; set; }
        public string GoodsNumber { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string CargoFullName { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        /// <summary>
        /// 采购商品编码
        /// </summary>
        public string BuyMUnitCode { get; set; }
        public string Remarks { get; set; }
        public int SID { get; set; }
        public int RedWord { get; set; }
        public int CargoID { get; set; }

        public int UID { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Each row's Qty is added into the header TotalQty during save.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        public decimal Rate { get; set; }
        public string ConversionRelationShip { get; set; }
        public string AssistantUnit { get; set; }
        public int CustomerAssistantUnit { get; set; }
        public decimal? NTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal NDiscountPrice { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal NDiscountTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// Save sums TaxTotal and NTaxTotal over every row into the header TotalMoney and
        /// NTotalMoney. For two rows with TaxTotal 10.5 and 20, TotalMoney becomes 30.5.
        /// </summary>
        public decimal TaxTotal { get; set; }
        public decimal NTaxTotal { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        public string MUnit { get; set; }
        public int MUid { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal? MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public decimal MUnitMsg { get; set; }
        public decimal MPrice { get; set; }
        public decimal? NMPrice { get; set; }
        public decimal MDiscountPrice { get; set; }
        public decimal NMDiscountPrice { get; set; }
        public decimal MTaxPrice { get; set; }
        public decimal NMTaxPrice { get; set; }

        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public string FloatUnitMsg { get; set; }
        public decimal FloatQty { get; set; }
        public int ShowOrder { get; set; }
        public string ProduceDate { get; set; }
        public bool Draft { get; set; }
    }
}
