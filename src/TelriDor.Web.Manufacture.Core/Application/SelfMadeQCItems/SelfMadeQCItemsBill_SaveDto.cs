using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems
{
    /// <summary>
    /// 保存时前端传入对象
    /// </summary>
    [Serializable]
    [ValidatorAttribute(typeof(SelfMadeQCItemsDtoValidator))]
    [ValidatorAttribute(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    public class SelfMadeQCItemsBill_SaveDto : Web.Core.Billings.BillInputDto, Models.IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Not initialised, unlike the rejection input; code reading Details must allow for null.
        /// </summary>
        public List<Dtos.SelfMadeQCItemsBillDetail_SaveDto> Details { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构全称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 车间全称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }

        /// <summary>
        /// 制单人全称
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 附加合格数量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 附加不合格数量
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 审核状态：0，未审核；1，审核通过3，审核不通过；5，正在审核；6，待审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 修改人全称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 是否临时保存
        /// </summary>
        public bool Draft { get; set; } = false;

        /// <summary>
        /// User-defined header and detail values saved with the inspection bill.
        /// </summary>
        public Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 审核者
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 质检业务序列号（商品分类下质检业务序列，用于确定属于同一质检业务的不同单据上传的照片。）
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 是否从参考单据复制的（UI需求）
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 是否完成质检
        /// </summary>
        public bool IsQCDone { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 来源单据流程状态（-1：默认值，1：全部生产，2：逆向生产，3：返工生产）
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据BillType
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        /// 业务发生日期
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
    }
}
