/*
 * Defines the data shapes a cash expense bill passes through. An input header carries its detail
 * rows, and both are mapped to domain entities. The attributes on the input link it to the header
 * and detail validators, whose checks add to the DataAnnotations rules set here. The output header
 * and detail rows are mapped from output entities, and the output header carries its rows in a
 * list that starts empty. Several fields change type between input and output, for example
 * IfMulAccount goes from bool to int. Nullable fields on the input turn into non-nullable ones on
 * the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.Dependency;

using System.Transactions;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos.Validation;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos
{
    #region 入参

    /// <summary>
    /// CashExpenseBillHeaderValidator checks the header's organisation, handler, department,
    /// account, rate and currency. CashExpenseBillDetailValidator checks each row in Details.
    /// </summary>
    [CreateMapTo(typeof(CashExpenseBillEntity))]
    [ValidatorAttribute(typeof(CashExpenseBillHeaderValidator))]
    [ValidatorAttribute(typeof(CashExpenseBillDetailValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    public class CashExpenseBillInput : BillInputDto
    {
        #region 主表字段
        /// <summary>
        /// Required on a string rejects null or empty text, but it does not check that the text is
        /// a valid date.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Limits the bill code to 200 characters.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！"), StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        public bool IfMulAccount { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal? NTotalInMoney { get; set; }
        /// <summary>
        /// On a nullable int, Required rejects only null, so an EID of 0 still passes this
        /// attribute.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// AID carries no Required attribute here. The header validator returns an error when it is
        /// null or 0.
        /// </summary>
        public int? AID { get; set; }
        public string AFullName { get; set; }
        public string SFullName { get; set; }
        public int? CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Required only catches a null Rate. The header validator also rejects 0.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }
        public int? Maker { get; set; }
        public string makername { get; set; }
        public string FileIDList { get; set; }
        public int? Reviser { get; set; }
        public int? Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public int? Period { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string RedReason { get; set; }
        public bool? Draft { get; set; }
        /// <summary>
        /// Defaults to -999 when the caller does not set it.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        public int? IfAudit { get; set; }
        public int? RedWord { get; set; }
        public int? ATID { get; set; }
        public int? ARAPACID { get; set; }
        public int? WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// The same list type appears on the output header.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        #endregion

        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// The detail validator returns an error when this list is null or empty.
        /// </summary>
        public List<CashExpenseBillDetailInput> Details { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }



    }
    /// <summary>
    /// One detail row of the input. It is marked for mapping to CashExpenseBillDetailEntity.
    /// </summary>
    [CreateMapTo(typeof(CashExpenseBillDetailEntity))]
    public class CashExpenseBillDetailInput
    {
        /// <summary>
        /// Zero-based position of the row. The validator adds 1 to it for messages, so an index of
        /// 0 is reported as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        public long? BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public int? AID { get; set; }
        /// <summary>
        /// The detail validator reads this lower-case usercode, not the UserCode property further
        /// down. C# treats the two as separate members.
        /// </summary>
        public string usercode { get; set; }
        public string fullname { get; set; }
        public decimal? Total { get; set; }
        public string Remarks { get; set; }
        public string TeamNo { get; set; }
        public int? ID { get; set; }
        public int? SID { get; set; }
        /// <summary>
        /// The detail validator rejects a null or zero NTotal. A negative amount passes.
        /// </summary>
        public decimal? NTotal { get; set; }
        public int? DID { get; set; }
        /// <summary>
        /// The detail validator checks dfullname and efullname for emptiness, not the DID and EID
        /// ids.
        /// </summary>
        public string dfullname { get; set; }
        public int? EID { get; set; }
        public string efullname { get; set; }
        public int? ShowOrder { get; set; }
        public bool? Draft { get; set; }
        public bool IsIni { get; set; }
        public int? RedWord { get; set; }
        public string UserCode { get; set; }
    }
    #endregion

    #region 出参


    /// <summary>
    /// Output header, filled from CashExpenseBillOutputEntity. Its nullable input fields appear
    /// here as plain values.
    /// </summary>
    [CreateMapFrom(true, typeof(CashExpenseBillOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CashExpenseBillOutput : Models.Bill.BillBase_IndexModel
    {
        public int WithFile { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public int Period { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Same -999 default as the input's ImportType.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// An int here, while the input's IfMulAccount is a bool.
        /// </summary>
        public int IfMulAccount { get; set; }
        /// <summary>
        /// A field rather than a property, initialised to an empty list, so it starts non-null.
        /// </summary>
        public List<CashExpenseBillDetailOutput> Details = new List<CashExpenseBillDetailOutput>();
    }

    [CreateMapFrom(true, typeof(CashExpenseBillDetailOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CashExpenseBillDetailOutput : Models.Bill.BillBase_DetailsModel
    {
        public BillType BillType { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; }
        public string TeamNo { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public decimal NTotal { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool IsShareFee { get; set; } = false;
    }
    #endregion


}
