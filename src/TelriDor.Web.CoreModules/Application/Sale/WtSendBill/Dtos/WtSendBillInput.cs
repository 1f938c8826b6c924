/*
 * Carries one bill header, with its detail rows, that is passed to the service's Save or Pass.
 * Data annotations reject a blank date or code and any null required id, and two validator types
 * are attached by attribute. The service then rewrites Comment, Maker, MakerName and the header
 * totals in place. After that it maps the object onto WtSendBillEntity, so any totals a caller
 * sends in those fields are discarded.
 */
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain;
using System;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Dtos;
using Galbenia.AutoMappers;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos
{
    /// <summary>
    /// The service registers maps for this type through CreateAutoAttributeMaps before mapping it
    /// to the entity named here. The two validator attributes name the header and detail validator
    /// types.
    /// </summary>
    [CreateMapTo(typeof(WtSendBillEntity))]
    [Validator(typeof(Validation.WtSendBillHeaderValidator))]
    [Validator(typeof(Validation.WtSendBillDetailValidator))]
    public class WtSendBillInput : BillEntityDto
    {      
        public long BillNumberId { get; set; }
        

        /// <summary>
        /// Required on a string fails for null, empty or whitespace-only text, so a blank date is
        /// rejected. The value stays as text and is not parsed here.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        
        public BillType BillType { get; set; }
        
        /// <summary>
        /// On a nullable int, Required fails only when the value is null, so zero or a negative id
        /// passes this check.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        
        public string DealBName { get; set; }
        
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }
        
        public string BFullName { get; set; }
        
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        
        public string EFullName { get; set; }

        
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
        
        public decimal? Rate { get; set; }
        
        public int? Maker { get; set; }
        
        /// <summary>
        /// When this name is non-empty, the service replaces it and Maker with what its lookup
        /// returns. A Maker sent with an empty name is left as sent.
        /// </summary>
        public string MakerName { get; set; }
        
        public int? Reviser { get; set; }
        
        public string ReviserName { get; set; }
        
        public int? Poster { get; set; }
        
        public string PosterName { get; set; }
        
        public DateTime CreateDate { get; set; }
        
        public DateTime LastUpdateTime { get; set; }
        
        public DateTime CheckTime { get; set; }
        
        public DateTime Posttime { get; set; }
        
        /// <summary>
        /// The service recomputes TotalMoney and NTotalMoney as sums of the details' TaxTotal and
        /// NTaxTotal, counting null as zero.
        /// </summary>
        public decimal? TotalMoney { get; set; }
        
        public decimal? NTotalMoney { get; set; }
        
        /// <summary>
        /// The DiscountMoney pair sums DiscountTotal and NDiscountTotal of non-service rows, while
        /// the ServiceDiscountMoney pair takes the service rows, so each row lands in exactly one
        /// bucket.
        /// </summary>
        public decimal? DiscountMoney { get; set; }
        
        public decimal? NDiscountMoney { get; set; }
        
        public decimal? ServiceDiscountMoney { get; set; }
        
        public decimal? NServiceDiscountMoney { get; set; }
        
        public decimal? TaxMoney { get; set; }
        
        public decimal? NTaxMoney { get; set; }
        
        public decimal? TotalInMoney { get; set; }
        
        public decimal? NTotalInMoney { get; set; }
        
        public decimal? IniCompleteTotal { get; set; }
        
        public decimal? IniNCompleteTotal { get; set; }
        
        public decimal? CompleteTotal { get; set; }
        
        public decimal? NCompleteTotal { get; set; }
        
        /// <summary>
        /// PreferenceMoney is derived from NPreferenceMoney through the calculator's Currency call
        /// with CID and Rate, and each of these is passed as zero when null.
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        
        public decimal? NPreferenceMoney { get; set; }
        
        public int? ChargeOffBID { get; set; }
        
        public int? ChargeOffType { get; set; }
        
        public decimal? ChargeOffTotal { get; set; }
        
        public decimal? NChargeOffTotal { get; set; }
        
        /// <summary>
        /// Recomputed as the sum of detail Qty, so a value sent here is overwritten.
        /// </summary>
        public decimal? TotalQty { get; set; }
        
        public decimal? Discount { get; set; }
        
        public decimal? Tax { get; set; }
        
        public int? Period { get; set; }
        
        public string Explain { get; set; }
        
        /// <summary>
        /// Replaced in PrepareData: a non-empty comment is kept, and otherwise it is generated from
        /// the first detail and the header names, or set to empty.
        /// </summary>
        public string Comment { get; set; }
        
        public string RedReason { get; set; }
        
        public bool Draft { get; set; }
        
        public int? IfAudit { get; set; }
        
        public int? RedWord { get; set; }
        
        public bool IfYearBill { get; set; }
        
        public bool IsIni { get; set; }
        
        public bool IfStopMoney { get; set; }
        
        public int? SettleStyle { get; set; }
        
        public int? SettleState { get; set; }
        
        public int? PrePriceNum { get; set; }
        
        public int IsInvoiceRefer { get; set; }
        
        public decimal? InvoiceMoney { get; set; }
        
        public decimal? NInvoiceMoney { get; set; }
        
        public long? FromBillNumberID { get; set; }
        
        public int? FromBillType { get; set; }
        
        public int? ATID { get; set; }
        
        public int? WriteOff { get; set; }
        
        public string ReverserName { get; set; }
        
        public DateTime WriteOffDate { get; set; }
        
        public decimal? ARTotal { get; set; }
        
        public decimal? APTotal { get; set; }
        
        public decimal? PreARTotal { get; set; }
        
        public decimal? PreAPTotal { get; set; }
        
        public int ModifyAuditBill { get; set; }
        
        /// <summary>
        /// Defaults to -999 when the caller leaves it out, but a caller can still set it to null
        /// explicitly.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        
        public int CheckIndex { get; set; }

        /// <summary>
        /// Must hold at least one row, because PrepareData reads Details[0] first. A null or empty
        /// list ends in a failed result.
        /// </summary>
        public List<WtSendBillInputDetail> Details { get; set; }
    }
}
