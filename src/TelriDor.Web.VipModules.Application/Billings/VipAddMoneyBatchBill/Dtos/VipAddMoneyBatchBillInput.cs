/*
 * Carries a batch top-up bill from the client: header fields, the card rows in Details,
 * user-defined data and an optional multi-account list. Data annotations reject a missing code,
 * date, handler, branch or rate. The attached validator types add the header, row and
 * bill-definition checks. The type maps to VipAddMoneyBatchBillEntity.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos
{
    /// <summary>
    /// The header validator sums Details but accepts a null list, while the detail validator
    /// rejects a null or empty Details list.
    /// </summary>
    [CreateMapTo(typeof(VipAddMoneyBatchBillEntity))]
    [Validator(typeof(VipAddMoneyBatchBillHeaderValidator))]
    [Validator(typeof(VipAddMoneyBatchBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class VipAddMoneyBatchBillInput : BillEntityDto
    {
        /// <summary>
        /// A missing code and a code longer than 200 characters are both rejected.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Required on a nullable int fails only when the value is null. The header validator then
        /// checks the handler by EID and EFullName.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        public string EFullName { get; set; }

        public long? BillNumberId { get; set; }

        public BillType BillType { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? Maker { get; set; }

        public string MakerName { get; set; }

        public int? DID { get; set; }

        public string DFullName { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public int CheckIndex { get; set; }

        public bool Draft { get; set; }

        public int? BID { get; set; }

        public string BFullName { get; set; }

        public int? DealBID { get; set; }

        public string DealBName { get; set; }

        public int? AID { get; set; }

        public int? CID { get; set; }

        public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// The header validator pairs this with AID: a positive amount needs an account, and an
        /// account needs a non-null, non-zero amount. It is also subtracted from the detail totals
        /// to decide whether BID is checked.
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        public decimal? TotalMoney { get; set; }

        public decimal? NTotalMoney { get; set; }

        public decimal? PreferenceMoney { get; set; }

        public decimal? NPreferenceMoney { get; set; }

        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        public int? ARAPACID { get; set; }

        public int? Atid { get; set; }

        public int? Auditor { get; set; }

        public string AuditorName { get; set; }

        public string RedReason { get; set; }

        public int? WriteOff { get; set; }

        public int? Reviser { get; set; }

        public string ReviserName { get; set; }

        public int? Poster { get; set; }

        public string PosterName { get; set; }

        public int? RedWord { get; set; }

        public DateTime WriteOffDate { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// If the client leaves this null, header validation sets it to 9999.
        /// </summary>
        public int? AlertDay { get; set; }

        public int Period { get; set; }

        public List<VipAddMoneyBatchBillInputDetail> Details { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        public bool IfMulAccount { get; set; }

        /// <summary>
        /// Header validation checks each entry's AID and AFullName one by one.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Defaults to -999 when the client omits it.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
