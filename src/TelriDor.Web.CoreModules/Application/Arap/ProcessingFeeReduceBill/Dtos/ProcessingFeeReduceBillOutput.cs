namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos
{
    #region 主表
    using Galbenia.AutoMappers;
    using System;
    using System.Collections.Generic;
    using CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain;
    using CoreModules.Core.Common.Entities;
    using BillPublicService.MultipleAccount;
    using BillPublicService.UserDefine.Entity;
    using System.Web;
    using Web.Models.Bill;
    using Web.Models;

    /// <summary>
    /// 加工费冲减单响应
    /// </summary>
    [CreateMapFrom(typeof(ProcessingFeeReduceBillOutputEntity))]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class ProcessingFeeReduceBillOutput : BillBase_IndexModel
    {
        #region 主表属性
        /// <summary>
        /// 单位内码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 物品经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 物品经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 代付款单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 代付款单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 分支机构内码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 货币内码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 货币名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }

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
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 原币优惠金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 销售方内码
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 冲销方式
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 冲销总额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 原币冲销总额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 已结算总额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 原币已结算总额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 往来期数
        /// </summary>
        public int Period { get; set; }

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
        public int IfAudit { get; set; }

        /// <summary>
        /// 红蓝字(1:正常单据,2:红字单据)
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否年结业务单
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否停止计息
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 计息方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 计息状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 收支类别
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 多账户收支类别
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销方式
        /// </summary>
        public int WriteOff { get; set; }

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
        public int Reconciliation { get; set; }

        /// <summary>
        /// 是否审核下修改
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;
        #endregion

        #region 子表属性
        /// <summary>
        /// 收支类别
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }
        #endregion

        /// <summary>
        /// 用户自定义字段
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 用户自定义字段 
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    #endregion

    #region 子响应
    /// <summary>
    /// 单据明细响应
    /// </summary>
    [CreateMapFrom(typeof(AddebtBillDetailOutputEntity))]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class AddebtBillDetailOutput : BillBase_DetailsModel
    {
        #region 主表属性
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Partner code for display. Validation errors target the "usercode" column, so the grid
        /// shows partner problems on this field.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 分录行号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 处理金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 本币已结算
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 原币已结算
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 初始已结算
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 初始化原币已结算金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 本币冲销金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 原币冲销金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        ///提前/逾期天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 如果停止计息
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 是否草稿(0:不是草稿,1是草稿)
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// Bill type repeated on each output line so the client can read it per row.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// Per-line state for editing an approved bill. It mirrors the input line's
        /// BillDetailState, so the two enum uses must stay in step.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
        #endregion
    }
    #endregion
}
