using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save
{
    /// <summary>
    /// Save payload for a bill. Attribute validators run before saving; id fields marked
    /// MinValueCompare(0) reject a missing selection.
    /// </summary>
    [Serializable]
    [Validator(typeof(SubcontractMaterialBillDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SubcontractMaterialBillIndex_SaveDto : BillInputDto,  IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// 委外加工厂商ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
        public int DealBID { get; set; }

        /// <summary>
        /// 委外加工厂商
        /// </summary>
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        public string DealBName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        /// <summary>
        /// 发货仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 发货仓库
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 制单ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }

        /// <summary>
        /// 制单
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 收发类别
        /// </summary>
        public int? OtherInOutType { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime? Posttime { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总金额（原币）
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 会计月份
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 是否红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 交易客户ID
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 委外产品列表
        /// </summary>
        public List<SubcontractMaterialBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// 委外领料列表
        /// </summary>
        public List<SubcontractMaterialBill_Material_SaveDto> Details { get; set; }

        /// <summary>
        /// Values of user-defined fields for the header.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// Values of user-defined fields for the detail rows.
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Attached file ids packed into one string.
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// Passed through to posting to say whether virtual stock is skipped.
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// Source bill this one was generated from. Zero means it has none.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        /// <summary>
        /// Flag for taking materials from the last bill of materials. It is an int rather than a
        /// bool, so treat it as 0 or 1.
        /// </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// Defaults to the time the object is created, not the time it is saved.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// -999 is the default when no import type is set, so code that reads it must not treat 0
        /// as unset.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
