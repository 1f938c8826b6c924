/*
 * Carries a charge-off bill between the web layer and the domain. ChargeOffBillInput holds the
 * header plus two row lists, Detailsout and Detailsin, and maps to ChargeOffBillEntity; its row
 * types map to ChargeOffBillDetailEntity and ChargeOffBillDetailTwoEntity. Its Validator
 * attributes name three validators. The two shown below cast the target back to
 * ChargeOffBillInput: one checks the header references, and the other checks every row and the
 * balance of both lists against NTotalMoney. ChargeOffBillOutput and ChargeOffBillDetailOutput
 * carry the read side with mostly non-nullable fields, so those fields cannot hold null.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;

namespace TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos
{
    /// <summary>
    /// The detail validator compares rows against the header BID, ChargeOffBID, CID and
    /// NTotalMoney, so those header values decide whether any row can pass.
    /// </summary>
    [CreateMapTo(typeof(ChargeOffBillEntity))]
    [Validator(typeof(ChargeOffBillHeaderValidator))]
    [Validator(typeof(ChargeOffBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class ChargeOffBillInput : BillEntityDto
    {
        public long? BillNumberId { get; set; }
        /// <summary>
        /// RequiredAttribute rejects null and, by default, empty or whitespace-only strings; the
        /// date stays a string here, while the output row type carries BillDate as DateTime.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Must be present and at most 200 characters long.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// On a nullable int, Required only catches null, so 0 passes here. Every Detailsin row's
        /// BID must equal this value, and the header validator checks it under the label chosen by
        /// ChargeOffType.
        /// </summary>
        [Required(ErrorMessage = "应付单位不能为空！")]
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
        /// <summary>
        /// Not marked Required, yet every row in both lists must carry this same CID; row CIDs are
        /// plain ints, so if this is left null every row fails the currency check.
        /// </summary>
        public int? CID { get; set; }
        public string CName { get; set; }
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
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// The sum of NChargeOffTotal over Detailsout, and for ChargeOffType 0 or 1 also over
        /// Detailsin, must equal this exactly; a null here never equals a decimal sum, so it fails
        /// that check.
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// Every Detailsout row's BID must equal this. Both sides are int?, so the lifted
        /// comparison would treat two nulls as equal, but Required stops a null header value.
        /// </summary>
        [Required(ErrorMessage = "应收单位不能为空！")]
        public int? ChargeOffBID { get; set; }
        public string ChargeOffBFullName { get; set; }
        /// <summary>
        /// Drives both validators: 0 and 1 each pick their own pair of labels, and in the detail
        /// validator they also make Detailsin mandatory and balanced against NTotalMoney. Any other
        /// value, including null, keeps the default labels and lets Detailsin be null or empty.
        /// </summary>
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
        /// <summary>
        /// Defaults to -999 when the caller does not set it; ChargeOffBillOutput uses the same
        /// default.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        public DateTime BillTime { get; set; }
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// If the caller leaves this null, ChargeOffBillHeaderValidator sets it to 9999, but only
        /// after all its header checks pass.
        /// </summary>
        public int? AlertDay { get; set; }
        /// <summary>
        /// Must hold at least one row for every ChargeOffType; rows are checked in list order, and
        /// the first failing row stops validation.
        /// </summary>
        public List<ChargeOffBillInputDetail> Detailsout { get; set; }
        /// <summary>
        /// Must be non-empty only when ChargeOffType is 0 or 1; otherwise it may be null, and the
        /// validator then skips it.
        /// </summary>
        public List<ChargeOffBillInputDetailTwo> Detailsin { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// Row of Detailsout. BID is nullable here, unlike in ChargeOffBillInputDetailTwo, and is
    /// compared with the header ChargeOffBID rather than BID.
    /// </summary>
    [CreateMapTo(typeof(ChargeOffBillDetailEntity))]
    public class ChargeOffBillInputDetail
    {
        /// <summary>
        /// Zero-based position used to build messages; validators report __RowIndex + 1, so index 0
        /// appears as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int CID { get; set; }
        public int ChargeOffType { get; set; }
        public int IsCharged { get; set; }
        public decimal? ChargeOffTotal { get; set; }
        /// <summary>
        /// This is the amount the validator checks. It must not be 0, and its absolute value must
        /// not exceed that of UnnCompleteTotal; null counts as 0 in that comparison and in the
        /// totals.
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }
        public decimal? UnnCompleteTotal { get; set; }
        public int TeamNo { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Any non-zero value makes the detail validator reject the row.
        /// </summary>
        public int RedWord { get; set; }
        public int? BID { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
    }

    //转入表体单据
    [CreateMapTo(typeof(ChargeOffBillDetailTwoEntity))]
    public class ChargeOffBillInputDetailTwo
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int CID { get; set; }
        public int ChargeOffType { get; set; }
        public int IsCharged { get; set; }
        /// <summary>
        /// Non-nullable, so the row cannot carry null. It must equal the header BID, and a null
        /// header BID would never match.
        /// </summary>
        public int BID { get; set; }
        public decimal? ChargeOffTotal { get; set; }
        public decimal? NChargeOffTotal { get; set; }
        public int TeamNo { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        public decimal? CompleteTotal { get; set; }
        public decimal? UnnCompleteTotal { get; set; }
        public decimal? NCompleteTotal { get; set; }
    }


    /// <summary>
    /// Read-side header. Its fields mirror ChargeOffBillInput but are non-nullable apart from
    /// AlertDay, and both of its lists use the same row type.
    /// </summary>
    [CreateMapFrom(typeof(ChargeOffBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class ChargeOffBillOutput
    {
        public int? AlertDay { get; set; }
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int WithFile { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate { get; set; }
        public int Maker { get; set; }
        public string makername { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int ChargeOffBID { get; set; }
        public string ChargeOffBFullName { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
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
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public int ImportType { get; set; } = -999;
        public DateTime BillTime { get; set; }
        public List<ChargeOffBillDetailOutput> DetailsIn { get; set; }
        public List<ChargeOffBillDetailOutput> DetailsOut { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

    }
    [CreateMapFrom(typeof(ChargeOffBillDetailOutput))]
    [EntityClass(LowerCaseKey = true)]
    public class ChargeOffBillDetailOutput
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public long FromBillNumberID { get; set; }
        public int CID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int ChargeOffType { get; set; }
        public int IsCharged { get; set; }
        public int BID { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public int TeamNo { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        public DateTime BillDate { get; set; }
        public string Comment { get; set; }
        public string FromBillCode { get; set; }
        public decimal NtoTalmoney { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal OldNchargeoffValue { get; set; }
        public decimal UnnCompleteTotal { get; set; }
        public decimal Ytotal { get; set; }//已计算出的金额总和
    }

}
