/*
 * Defines the input posted to save a self-made ticket bill: header fields, detail rows in Details,
 * and user-defined header and detail data. Two validator types are attached through Validator
 * attributes, while data annotations check required names and minimum IDs. Some fields take
 * defaults when the object is constructed.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save
{
    [Validator(typeof(SelfMadeTicketDtoValidator))]
    [Validator(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    [Serializable]
    public class SelfMadeTicketBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// Required and capped at 400 characters, each check with its own message.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(maximumLength: 400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { set; get; }

        /// <summary>
        /// Kept as a string and only checked for presence here; these attributes enforce no date
        /// format.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { set; get; }

        public List<SelfMadeTicketBillDetail_SaveDto> Details { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// The branch ID and its name are checked separately, so a valid ID with a blank name still
        /// fails; the same pairing applies to handler, maker and department.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        [Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }

        public int IfConcessionReport { get; set; }

        public string Explain { set; get; }

        public string Comment { set; get; }

        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { set; get; }

        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { set; get; }

        public int Reviser { set; get; }

        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        public int IfAudit { get; set; }

        public int Auditor { set; get; }

        public DateTime? AuditTime { set; get; }

        /// <summary>
        /// CreateDate and BillTime take DateTime.Now at construction, in local time.
        /// </summary>
        public DateTime CreateDate { set; get; } = DateTime.Now;
        
        public DateTime? LastUpdateTime { get; set; } 

        public string FileIDList { get; set; }

        /// <summary>
        /// Starts at -999 rather than 0 unless a value is supplied.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public DateTime BillTime { set; get; } = DateTime.Now;

        public string ReviserName { set; get; }

        public bool Draft { get; set; }

        public int TenantId { get; set; }

        public int CurrentEID { get; set; }

        public int IfAuditTrue { get; set; }

        public decimal? SalarySum { get; set; }

        public bool IfExistAuditProcess { get; set; }
    }
}
