using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos
{
    /// <summary>
    /// 委外加工应收单输入Dto
    /// </summary>
    [CreateMapTo(typeof(ProcessingFeeAddBillEntity))]
    [Validator(typeof(ProcessingFeeAddBillHeaderValidator))]
    [Validator(typeof(ProcessingFeeAddBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]//用户自定义字段验证
    public class ProcessingFeeAddBillInput : BillEntityDto
    {
        #region 基础信息
        /// <summary>
        /// 单据关联单号Id
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 应收单类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 对方单位Id
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 对方单位名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 经手人Id
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门Id
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// The bill-level purchasing customer is optional here: it has no Required attribute, and
        /// neither the header nor the detail validator checks it. By contrast, the header validator
        /// checks the branch, handler, department and currency. A bill with DealBID null therefore
        /// passes validation unless BillDefineValidator rejects it.
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// 统购客户(资金统一情况下可能不一致必填)
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 分支机构Id
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 币别Id
        /// </summary>
        public int? CID { get; set; }
        /// <summary>
        /// 币别名称
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// 单据制单人进行展示
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 修改人Id
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// 过账人Id
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// 用于单据界面的展示
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 用于单据界面的展示
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 本币总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 原币总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 可优惠金额(本币)
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// 可优惠金额(原币)
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// 冲销单位
        /// </summary>
        public int? ChargeOffBID { get; set; }
        /// <summary>
        /// 冲销类型
        /// </summary>
        public int? ChargeOffType { get; set; }
        /// <summary>
        /// 冲销额(本币)
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }
        /// <summary>
        /// 冲销额(原币)
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }
        /// <summary>
        /// 结算额(本币)
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// 结算额(原币)
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        /// <summary>
        /// 付款期限
        /// </summary>
        public int? Period { get; set; }
        /// <summary>
        /// 摘要说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿标志
        /// 1为草稿
        /// 0非草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核标志
        /// 0未审核
        /// 1已审核
        /// 2关闭
        /// </summary>
        public int? IfAudit { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 是否上年挂帐
        /// </summary>
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 是否期初记录
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 总金额合计是否止付
        /// </summary>
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// 结算方式(原：款类编码，现为多账户支持)
        /// </summary>
        public int? SettleStyle { get; set; }
        /// <summary>
        /// 结算状态 原字段如下
        /// 0未完成
        /// 1已完成
        /// 2部分完成
        /// </summary>
        public int? SettleState { get; set; }
        /// <summary>
        /// 账户类型ID
        /// </summary>
        public int? ATID { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 冲销类型(sys_dictionary.CODE:FSCHARGEOFFFLAG)
        /// 【异步收款冲销标识】0 未冲销 1 部分冲销 2 全部冲销
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 冲销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否存在具备对账成功关系的相关单据
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// 对账状态标识字段。
        /// </summary>
        public int? Reconciliation { get; set; }
        /// <summary>
        /// 单据时间（原字段没用，意义由重构确认）
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// 修改审批状态,当为是否审核为已审核的时候该值才可以使用
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 多账户账户种类明细表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据表体
        /// </summary>
        public List<ProcessingFeeAddBillInputDetail> Details { get; set; }
        /// <summary>
        /// 表头自定义
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 表体自定义
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 附件ID列表 多个逗号隔开
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 导入处理方式 0新增 1保存 2审核
        /// </summary>
        public int? ImportType { get; set; } = -999;
        #endregion
    }

    /// <summary>
    /// 委外加工应收单详细输入Dto
    /// </summary>
    [CreateMapTo(typeof(ProcessingFeeAddBillDetailEntity))]
    public class ProcessingFeeAddBillInputDetail
    {
        /// <summary>
        /// 序列
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据关联单号标识
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 团号
        /// </summary>
        public int? TeamNo { get; set; }
        /// <summary>
        /// 预收款核销标识
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 本币金额(该明细行金额汇总数据)
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 该明细行本币结算总金额
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// 该明细行原币结算总金额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        /// <summary>
        /// 期初未结算额(本币)——其值等于明细金额(NTOTAL)-明细已核销已结算金(NCOMPLETETOTAL)
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }
        /// <summary>
        /// 期初未结算额(原币)——其值等于明细金额(NTOTAL)-明细已核销已结算金(NCOMPLETETOTAL)
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }
        /// <summary>
        /// (明细)冲销总额(本币)
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }
        /// <summary>
        /// (明细)冲销额(原币)
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }
        /// <summary>
        /// 明细序列
        /// </summary>
        public int? ShowOrder { get; set; }
        /// <summary>
        /// 行止付标志
        /// </summary>
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// 草稿标志
        /// 1为草稿
        /// 0非草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否期初记录
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 单据明细类型
        /// 【默认应付单(201)】
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 付款期限（委外加工费用经手单默认为9999）
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        /// <summary>
        /// 单据明细审批修改状态 0 未审批将旧数据覆盖 1 审批中新数据存到NEW 2 已修改生效
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
