/*
 * Carries a whole bill submitted for saving: header fields such as code, date, branch, department,
 * workshop, warehouse and handler, plus the product and material row lists. It also holds
 * user-defined fields and the audit, draft and import flags. Two validator types are attached
 * through attributes, alongside data-annotation checks on single properties. The explicit
 * interface members let IBillIndexAgreeOn and ISaveAnnexDto read and write the bill type and
 * number kept on the base class.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
    /// <summary>
    /// Besides the two validator types, each Required string fails on null or empty. SID, EID and
    /// DID each pair a MinValueCompare(0) id with a Required name, so both halves are checked.
    /// </summary>
    [Validator(typeof(SelfMadeMaterialBackBillIndexValidator))]
    [Validator(typeof(BillDefineValidator))]
    [Serializable]
    public class SelfMadeMaterialBackBillIndexDto : BillInputDto, IBillIndexAgreeOn, ISaveAnnexDto
    {
       
       
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 是否红单
        /// </summary>
        public int RedWord { get; set; }
     
        /// <summary>
        /// 成品明细
        /// </summary>
        public List<SelfMadeMaterialBackBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// 进料明细
        /// </summary>
        public List<SelfMadeMaterialBackBillDetailDto> Details { get; set; }

       

        /// <summary>
        /// 自定义项 表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项 表身
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string KInFullName { get; set; }
       
        /// <summary>
        /// 车间
        /// </summary>
        public int WOutID { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        public string WOutFullName { get; set; }

        /// <summary>
        /// 退料人
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "退料人不能为空！")]
        public int EID { get; set; }

        /// <summary>
        /// 退料人
        /// </summary>
        [Required(ErrorMessage = "退料人不能为空！")]
        public string EFullName { get; set; }


        /// <summary>
        /// Explain, Comment and the totals carry no validation attributes, so empty or zero values
        /// pass the per-field checks.
        /// </summary>
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// TotalQty and TotalMoney are stored as given; nothing in this class sums them from
        /// Details.
        /// </summary>
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public int Maker { get; set; }
        public string MakerName { get; set; }
        public int Reviser { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]

        public string DFullName { get; set; }

        /// <summary>
        /// 退料类型
        /// </summary>
        public int? OtherInOutType { get; set; }

        /// <summary>
        /// 审核标记
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 最后更改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? PostTime { get; set; }
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// Draft starts true, as it does on each detail row.
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// 是否导入 -999不为导入，1：订单导入临时表，或之前的导入临时表
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// CreateDate and BillTime take the local DateTime.Now when the object is constructed, not
        /// when the bill is saved, so any delay between the two shows in these values unless a
        /// caller overwrites them.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// These explicit implementations route BillType and BillNumberID for both
        /// IBillIndexAgreeOn and ISaveAnnexDto to the base-class properties. All views therefore
        /// share one stored value, and a write through either interface is seen by the other and by
        /// the base class.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
        BillType ISaveAnnexDto.BillType { get => base.BillType; set => base.BillType = value; }
        long ISaveAnnexDto.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
    }
}
