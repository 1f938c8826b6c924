using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC
{
    #region 明细表

    /// <summary>
    /// 自制待检检验单明细Dto 对应返回实体：SPC_SelfMadeQCBillDetails:自制待检检验单表,体
    /// </summary>
    public class SelfMadeQCBillDetail_SaveDto
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据唯一单据编号
        /// </summary>
        public long BillNumberId { get; set; }


        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 本表单ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 数量换算显示
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 复检单位ID
        /// </summary>
        public int QCFloatUID { get; set; }

        /// <summary>
        /// 复检换算率
        /// </summary>
        public decimal QCFloatUnitRate { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格换算数量显示
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格换算数量显示
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 让步数量
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 让步换算数量显示
        /// </summary>
        public decimal ConcessionFloatQty { get; set; }

        /// <summary>
        /// 返工数量
        /// </summary>
        public decimal RejectQty { get; set; }

        /// <summary>
        /// 返工换算数量
        /// </summary>
        public decimal RejectFloatQty { get; set; }

        /// <summary>
        /// 报废数量
        /// </summary>
        public decimal TrashQty { get; set; }

        /// <summary>
        /// 报废换算数量
        /// </summary>
        public decimal TrashFloatQty { get; set; }

        /// <summary>
        /// 换算说明
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 换算说明
        /// </summary>
        public string QCFloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 是否删掉了信息但标记为草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 来源单据唯一单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 来源任务单类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 任务单唯一单据编号
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单号ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 显示序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 行唯一标识
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 型态 0 工序，1 产品
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 完工数量
        /// </summary>
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// 完工数量换算率
        /// </summary>
        public decimal PQReachFloatQty { get; set; }

        /// <summary>
        /// 完工数量换算单位
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }
    }
    

    /// <summary>
    /// 自制待检检验单明细Dto 不良数量记录 对应返回实体：SPC_SelfMadeQCFailInputBillDetails:自制待检检验单表,体
    /// </summary>
    public class SelfMadeQCFailInputBillDetail
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据唯一单据编号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 本表单ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 服装检验单ID
        /// </summary>
        public long BillID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 数量换算显示
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 不合格类型, 外观,经编,样办,W01不合格
        /// </summary>
        public int FailType { get; set; }

        /// <summary>
        /// 扣罚分数
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 不良项目
        /// </summary>
        public string FailResult { get; set; }

        /// <summary>
        /// 换算说明
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 显示序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 行唯一标识记录
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 调入到结算转换类型
        /// </summary>
        public bool IsBillRefer { get; set; }
    }

    #endregion


    #region 不合格代码

    /// <summary>
    /// 自制待检检验单不合格代码明细 对应返回实体：SPC_SelfMadeQCItemsInputBillDetails:自制待检检验单-不合格代码表,体
    /// </summary>
    public class SelfMadeQCItemsInputBillDetail
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据唯一单据编号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 本表单ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 服装检验单ID
        /// </summary>
        public long BillID { get; set; }

        /// <summary>
        /// 工序产出记录人
        /// </summary>
        public int PQID { get; set; }

        /// <summary>
        /// 记录人编号
        /// </summary>
        public string PQUserCode { get; set; }

        /// <summary>
        /// 记录人名称
        /// </summary>
        public string PQFullName { get; set; }

        /// <summary>
        /// 责任人部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 责任部门编号
        /// </summary>
        public string DUserCode { get; set; }

        /// <summary>
        /// 责任人部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 责任人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 责任人编号
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 责任人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 数量换算显示
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格换算数量显示
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格换算数量显示
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 换算说明
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 来源单据唯一单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源任务单类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 任务单唯一单据编号
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单号ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 显示序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 行唯一标识
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 不良项目
        /// </summary>
        public string FailResult { get; set; }

    }

    #endregion

    /// <summary>
    /// 自制待检检验单保存表
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadeQCDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SelfMadeQCBill_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }

        /// <summary>
        /// 关联唯一单据编号
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        /// <summary>
        /// Display name only. Only SID carries the Required rule.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 车间ID
        /// </summary>
        [Required(ErrorMessage = "车间不能为空！")]
        public int WID { get; set; }
        /// <summary>
        /// Display name only. Validation applies to WID, not to this.
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        /// <summary>
        /// Display name only. Validation applies to EID, not to this.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        /// <summary>
        /// Display name only. Validation applies to DID, not to this.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 合格总数
        /// </summary>
        public decimal? QualifiedQty { get; set; }

        /// <summary>
        /// 合格辅助数量
        /// </summary>
        public decimal? QualifiedFloatQty { get; set; }
        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal? FailQty { get; set; }
        /// <summary>
        /// 不合格辅助数量
        /// </summary>
        public decimal? FailFloatQty { get; set; }
        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        /// <summary>
        /// Maker is checked by a numeric rule and MakerName by Required. On a string, Required
        /// fails for null, and by default also for empty or whitespace-only text.
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        /// <summary>
        /// Reviser, ReviserName and the fields below have no validation attributes, so any value,
        /// including null, passes.
        /// </summary>
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// Nullable, so null means no update time was supplied.
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// Nullable, so null means no check time was supplied.
        /// </summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// Auditor is an int, so 0 is what an unset auditor looks like. Read it together with
        /// IfAudit.
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// Set to the local server time when the object is constructed. A deserializer that
        /// supplies CreateDate overwrites it, otherwise the construction time stays.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 自定义信息
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义信息，如果没有值代表全部值为0
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 是否是草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 审核号
        /// </summary>
        public long CheckIndex { get; set; }

        /// <summary>
        /// 检验单明细行
        /// </summary>
        public List<SelfMadeQCBillDetail_SaveDto> Details { get; set; } = new List<SelfMadeQCBillDetail_SaveDto>();

        /// <summary>
        /// 不良项目集合对象
        /// </summary>
        public List<SelfMadeQCFailInputBillDetail> QCFailDetails { get; set; } = new List<SelfMadeQCFailInputBillDetail>();

        /// <summary>
        /// 不合格代码集合对象
        /// </summary>
        public List<SelfMadeQCItemsInputBillDetail> QCItemsDetails { get; set; } = new List<SelfMadeQCItemsInputBillDetail>();



        #region 外层赋值字段

        /// <summary>
        /// 导入类型--不是保存进去的字段，只是在导入的时候赋值，用于获取需求的操作记录
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 父单据ID用于转换
        /// </summary>
        public long FromBillnumberId { get; set; }

        /// <summary>
        /// 父单据Type用于转换
        /// </summary>
        public BillType FromBillType { get; set; }

        #endregion
    }
}
