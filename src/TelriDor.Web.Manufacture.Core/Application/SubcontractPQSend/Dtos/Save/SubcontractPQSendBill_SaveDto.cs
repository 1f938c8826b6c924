/*
 * Carries the header of a save request, inherits BillInputDto and holds the rows in Details.
 * Checks come from data annotations on the properties and from two validator classes attached to
 * the type by attribute. Each required party (branch, person in charge, dealing unit, maker,
 * department) appears as an id and a name. The id is checked with MinValueCompare(0) and the name
 * with Required, and both give the same message. IBillIndexAgreeOn is implemented explicitly and
 * forwards to the base class, so its BillType and BillNumberID are the same values that
 * BillInputDto holds.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save
{
    /// <summary>
    /// Besides the annotations below, SubcontractPQSendDtoValidator and BillDefineValidator are
    /// both registered for this type through Validator attributes.
    /// </summary>
    [Serializable]
    [Validator(typeof(SubcontractPQSendDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SubcontractPQSendBill_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// BillCode must be present and no longer than 400 characters.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// CreateDate and BillTime take the local time at which the object is constructed, unless a
        /// caller or deserializer overwrites them.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// No initializer, so Details stays null unless the request supplies rows.
        /// </summary>
        public List<SubcontractPQSendBillDetail_SaveDto> Details { get; set; }


        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "负责人不能为空！")]
        public int EID { get; set; }
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "往来单位不能为空！")]
        public int DealBID { get; set; }
        [Required(ErrorMessage = "往来单位不能为空！")]
        public string DealBName { get; set; }

        public string Explain { get; set; }
        public string Comment { get; set; }

        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }

        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        public int Reviser { get; set; }

        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        /// <summary>
        /// The totals are only carried; nothing here sums them from Details.
        /// </summary>
        public decimal TotalQty { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal QualifiedFloatQty { get; set; }
        public decimal FailQty { get; set; }
        public decimal FailFloatQty { get; set; }
        public int IfAudit { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? CheckTime { get; set; }
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        public bool Draft { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public int Auditor { get; set; }
        public int CheckIndex { get; set; }
        /// <summary>
        /// ImportType defaults to -999 rather than 0 when it is not supplied.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public DateTime BillTime { get; set; } = DateTime.Now;

        public bool IsBillRefer { get; set; }
        public bool IsQCDone { get; set; }

        // 从IBillIndexAgreeOn转换得来
        BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        /// <summary>
        /// Like BillType above, this member stores nothing itself; it reads and writes
        /// base.BillNumberID, so a value set through the interface and one set on the base class
        /// are the same.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
    }
}
