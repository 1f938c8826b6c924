namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos
{
    #region 主表
    using Galbenia.AutoMappers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using BillPublicService.MultipleAccount;
    using BillPublicService.UserDefine.Dto;
    using CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos.Validation;
    using CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain;
    using CoreModules.Core.Common.Entities;
    using Web.CommonModules.Validation.UserParam;
    using Web.FrameWorks.Dtos;
    using Web.FrameWorks.Runtime.Validation.DataAnnotaions;
    using Web.Models;

    /// <summary>
    /// 加工费冲减单输入
    /// </summary>
    [CreateMapTo(typeof(ProcessingFeeReduceBillEntity))]
    [Validator(typeof(ProcessingFeeReduceBillHeaderValidator))]
    [Validator(typeof(ProcessingFeeReduceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class ProcessingFeeReduceBillInput : BillEntityDto
    {
        /// <summary>
        /// 识别号
        /// </summary>
        public long? BillNumberId { get; set; }

        #region 主表属性
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单位内码
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 物品经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 物品经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 代付款单位
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// 代付款单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 分支机构内码
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 货币内码
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 货币名称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人中文名称
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 修改人名字                       
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        ///修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 最后审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原币总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 原币优惠金额
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 销售方内码
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>
        /// 冲销方式
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// 冲销总额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 原币冲销总额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>
        /// 已结算总额
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 原币已结算总额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 往来期数
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 说明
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
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 状态(0:新单据,1:未审核,2:正在审核,3:审核通过,4:审核不通过)
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 红蓝字(1:正常单据,2:红字单据)
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 是否年结业务单
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否为初始化
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否停止计息
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 计息方式
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 计息状态
        /// </summary>
        public int? SettleState { get; set; }

        /// <summary>
        /// 收支类别
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 多账户收支类别
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 核销方式
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否对账(0=未对账,1=已对账)
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        public int? Reconciliation { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 是否审核下修改
        /// </summary>
        public int ModifyAuditBill { get; set; }

        #endregion

        #region 子表属性
        /// <summary>
        /// 收支类别
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<ProcessingFeeReduceBillInputDetail> Details { get; set; }

        #endregion

        /// <summary>
        /// 用户自定义字段
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 用户自定义字段 
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
    }
    #endregion

    #region 子响应
    /// <summary>
    /// 单据明细
    /// </summary>
    [CreateMapTo(typeof(ProcessingFeeReduceBillDetailEntity))]
    public class ProcessingFeeReduceBillInputDetail
    {
        /// <summary>
        /// Zero-based position of this line in the submitted grid. The detail validator adds one to
        /// it for every row number it reports, so it must stay zero-based or the messages will
        /// point one row off.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Identifier carried on the line as well as on the header. This DTO never checks that the
        /// two agree.
        /// </summary>
        public long? BillNumberId { get; set; }

        #region 主表属性
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 分录行号
        /// </summary>
        public int? TeamNo { get; set; }

        /// <summary>
        /// 来往原单内码
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 处理金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 本币已结算
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 原币已结算
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 初始已结算
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// 初始化原币已结算金额
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 本币冲销金额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 原币冲销金额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }
        /// <summary>
        ///提前/逾期天数
        /// </summary>
        public int? AlertDay { get; set; } = 9999;

        /// <summary>
        /// 行排序
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 如果停止计息
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 是否草稿(0:不是草稿,1是草稿)
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// Bill type of the line. The detail validator passes the header's BillType to the partner
        /// check, not this one.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// Tracks how this line changes when a bill is edited after approval, read together with
        /// the header's ModifyAuditBill flag.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
        #endregion
    }
    #endregion
}
