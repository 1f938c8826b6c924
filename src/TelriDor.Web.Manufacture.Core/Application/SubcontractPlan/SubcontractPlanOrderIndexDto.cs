/*
 * Carries a subcontract plan bill's header and detail rows from the client into Save. Class
 * attributes attach two validators and a mapping to the order entity. Property annotations reject
 * a missing code, date or name, cap BillCode at 200 characters and compare the id fields against
 * 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{
    [Serializable]
    [ValidatorAttribute(typeof(SubcontractPlanOrderIndexValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    [CreateMapToAttribute(typeof(TelriDor.Web.Manufacture.Core.Entitys.Bill_SubcontractOrderIndex_Entity))]
    public class SubcontractPlanOrderIndexDto : BillInputDto, IBillIndexAgreeOn
    {
        public SubcontractPlanOrderIndexDto()
        {
        }
        /// <summary>
        /// These explicit interface members forward IBillIndexAgreeOn's BillType and BillNumberID
        /// to the base BillInputDto properties, so both views read and write the same values.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            get
            {
                return base.BillType;
            }
            set
            {
                base.BillType = value;
            }
        }
        long IBillIndexAgreeOn.BillNumberID
        {
            get
            {
                return base.BillNumberID;
            }
            set
            {
                base.BillNumberID = value;
            }
        }
        /// <summary>
        /// Also used as the seed's BillCode when Save writes a bill-code seed.
        /// </summary>
        [Required(
                ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Must be non-null and non-empty to pass SubcontractPlanOrderIndexValidator; Save also
        /// overwrites each row's BillType and SID from this header.
        /// </summary>
        public List<SubcontractPlanBillDetailDto> Details { get; set; }
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }
        [MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
        public int DealBID { get; set; }
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        public string DealBName { get; set; }
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// Replaced in Save by AutoCreateComment, so an empty value may come back as generated
        /// text.
        /// </summary>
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
        /// CreateDate and BillTime default to the moment the DTO is constructed, not the moment of
        /// saving, unless the client supplies values.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Overwritten in Save by the sum of the row quantities, so any value sent by the client is
        /// discarded.
        /// </summary>
        public decimal TotalQty { get; set; }
        public int ImportType { get; set; } = -999;
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime BillTime { get; set; } = DateTime.Now;
        public DateTime? AuditTime { get; set; }
        /// <summary>
        /// Passed unchanged as the annex id list when Save links attachments to the new bill
        /// number.
        /// </summary>
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        public string StopReason { get; set; } = "";
        public bool IsStop { get; set; }
        public bool IsDone { get; set; }
        public bool IsReceive { get; set; }
        public bool IsBillRefer { get; set; }
        public int SubcontractType { get; set; }
        public int CID { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public bool IsMRPRefer { get; set; }

    }

}
