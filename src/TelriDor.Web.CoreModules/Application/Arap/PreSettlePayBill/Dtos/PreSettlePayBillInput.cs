/*
 * Defines the data a pre-settle pay bill arrives in: a header class and a detail row class, each
 * mapped to its entity by CreateMapTo. Input is checked in two ways. DataAnnotations attributes on
 * header properties catch missing or over-long values. Three Validator classes named on the header
 * apply further rules, and the detail validator among them reads the Details list row by row.
 * Header fields that are nullable stay null when the caller leaves them out. The non-nullable
 * decimals, DateTimes and bools fall back to their type defaults instead.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos
{
    /// <summary>
    /// The three Validator attributes attach header, detail and bill-define checks to this class.
    /// PreSettlePayBillDetailValidator uses Details and each row's __RowIndex for its messages.
    /// </summary>
    [CreateMapTo(typeof(PreSettlePayBillEntity))]
    [Validator(typeof(PreSettlePayBillHeaderValidator))]
    [Validator(typeof(PreSettlePayBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]

    public class PreSettlePayBillInput: BillEntityDto
    {
        public long? BillNumberId { get; set; }

        /// <summary>
        /// The date is held as a string. Required only rejects a null or empty value, and no format
        /// check is made here.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }


        /// <summary>
        /// A code of 201 or more characters fails the StringLength check, and a 200-character code
        /// passes.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        public BillType BillType { get; set; }


        /// <summary>
        /// Under standard DataAnnotations rules, Required on a nullable int rejects only null. A
        /// value of 0 passes this attribute, and the same holds for BID, EID, DID and SID below.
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

        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }
        public int? CID { get; set; }
        public string FileIDList { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Being nullable lets Required reject a missing Rate. A Rate of 0 still passes.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }
        public int? Maker { get; set; }
        public string makername { get; set; }
        public int? Reviser { get; set; }
        public int? Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        /// <summary>
        /// These non-nullable totals read as 0 when the caller leaves them out, so a missing value
        /// looks the same as a real zero.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public int? ChargeOffBID { get; set; }
        public int? ChargeOffType { get; set; }
        public decimal? ChargeOffTotal { get; set; }
        public decimal? NChargeOffTotal { get; set; }
        public decimal? CompleteTotal { get; set; }
        public decimal? NCompleteTotal { get; set; }
        public int? Period { get; set; }
        public string Explain { get; set; }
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
        public int? ATID { get; set; }
        public int? ARAPACID { get; set; }
        public int? WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int? Reconciliation { get; set; }
        public DateTime BillTime { get; set; }
        /// <summary>
        /// The detail validator rejects a null or empty list before it checks any row.
        /// </summary>
        public List<PreSettlePayBillInputDetail> Details { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #region 其他属性
        /// <summary>
        /// 跳过保存
        /// </summary>
        public bool IfSkipSave { get; set; } = false;
        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
        /// <summary>
        /// 跳过审核
        /// </summary>
        public bool IfSkipAudit { get; set; } = false;

        #endregion


    }


    /// <summary>
    /// Each row maps to PreSettlePayBillDetailEntity. No DataAnnotations sit on these properties,
    /// so all row checks come from PreSettlePayBillDetailValidator.
    /// </summary>
    [CreateMapTo(typeof(PreSettlePayBillDetailEntity))]
    public class PreSettlePayBillInputDetail
    {
        /// <summary>
        /// The validator treats this as zero-based. A row with __RowIndex 0 is reported to the user
        /// as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public string Remarks { get; set; }
        public int? AID { get; set; }
        public string AFullName { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public decimal? Total { get; set; }
        public int? TeamNo { get; set; }
        public int? ID { get; set; }
        public int? SID { get; set; }
        public int? VipID { get; set; }
        public int? OrderBillType { get; set; }
        /// <summary>
        /// These default to -1 rather than null when the caller omits them. The detail output class
        /// uses the same -1 defaults.
        /// </summary>
        public int? OrderBillId { get; set; } = -1;
        public long? OrderBillNumberID { get; set; } = -1;
        public decimal? NTotal { get; set; }
        public int? ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int? RedWord { get; set; }
        public bool IsIni { get; set; }
    }
}
