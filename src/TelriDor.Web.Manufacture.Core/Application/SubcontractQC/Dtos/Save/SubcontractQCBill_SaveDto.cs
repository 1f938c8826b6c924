/*
 * Bill-level save payload for a subcontract QC bill. It holds header fields, totals and three
 * detail collections: inspected lines, failure dispositions and inspection items. It also carries
 * user-defined index and detail data. Two validator types are attached by attribute, alongside
 * data-annotation checks on the header fields.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save
{
    /// <summary>
    /// The QC-specific validator and the bill-definition validator are both attached here, in
    /// addition to the attribute checks on individual properties below.
    /// </summary>
    [Validator(typeof(SubcontractQCDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    [Serializable]
    public class SubcontractQCBill_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        public string SFullName { get; set; }

        [Required(ErrorMessage = "往来单位不能为空！")]
        public int DealBID { get; set; }
        public string DealBName { get; set; }

        /// <summary>
        /// 经手人编号
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        public string EFullName { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        public string DFullName { get; set; }


        public decimal? TotalQty { get; set; }

        public decimal? QualifiedQty { get; set; }

        public decimal? QualifiedFloatQty { get; set; }

        public decimal? FailQty { get; set; }

        public decimal? FailFloatQty { get; set; }

        public int IfAudit { get; set; }
        /// <summary>
        /// Maker is a non-nullable int, so a Required attribute could never fail on it. The
        /// comparison against a minimum of 0 is used for the missing-maker message instead.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Defaults to the server's local time at the moment the DTO is constructed, unless the
        /// incoming data supplies a value.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public string Comment { get; set; }
        public string Explain { get; set; }


        public DateTime? CheckTime { get; set; }

        public int Auditor { get; set; }

        /// <summary>
        /// The three detail lists start empty rather than null, so a freshly constructed DTO can be
        /// enumerated or appended to without a null check.
        /// </summary>
        public List<SubcontractQCBillDetail_SaveDto> Details { get; set; } = new List<SubcontractQCBillDetail_SaveDto>();

        public List<SubcontractQCFailInputBillDetail> QCFailDetails { get; set; } = new List<SubcontractQCFailInputBillDetail>();

        public List<SubcontractQCItemsInputBillDetail> QCItemsDetails { get; set; } = new List<SubcontractQCItemsInputBillDetail>();

        /// <summary>
        /// Unlike the detail lists, the user-defined index and detail have no initializer and stay
        /// null unless supplied.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// -999 marks a bill that was not imported. The output DTO uses the same sentinel and lists
        /// the import codes.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public bool Draft { get; set; }

        public string FileIDList { get; set; }
        /// <summary>
        /// 由专门数量较大的检查类型组件进行的份附检查请求
        /// </summary>
        public long CheckIndex { get; set; }

        #region 源单
        /// <summary>
        /// Identifies the bill this one was pushed from, read together with FromBillType.
        /// </summary>
        public long FromBillnumberId { get; set; }

        /// <summary>
        /// 发票源单类型
        /// </summary>
        public BillType FromBillType { get; set; }


        #endregion
    }
}
