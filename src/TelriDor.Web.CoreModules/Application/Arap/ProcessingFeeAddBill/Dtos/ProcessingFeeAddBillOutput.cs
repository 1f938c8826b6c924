using Galbenia.AutoMappers;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos
{
    /// <summary>
    /// 委外加工应收单输出Dto
    /// </summary>
    [CreateMapFrom(typeof(ProcessingFeeAddBillOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]//增加此特性返回Json对象属性为小写
    public class ProcessingFeeAddBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 对方单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 对方单位名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 统购客户
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// The name of the purchasing customer whose Id is DealBID. EntityClassAttribute with
        /// LowerCaseKey lowercases the JSON keys, so clients read this as "dealbname".
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 币别ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 币别名称
        /// </summary>
        public string CName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// Unlike the input's int? Poster, this is a plain int. A bill that has not been posted can
        /// therefore carry 0 here, not null.
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 过账人姓名
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// (单据)本币总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// (单据)原币总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 可优惠金额(本币)
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 可优惠金额(原币)
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 冲销对象
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 冲销类型
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 冲销额(本币)
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 冲销额(原币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 结算额(本币)
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 结算额(原币)
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 付款期限
        /// </summary>
        public int Period { get; set; }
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
        public int IfAudit { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否上年挂帐
        /// </summary>
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 总金额合计是否止付
        /// </summary>
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 结算状态
        /// 0 未结算
        /// 1 已结算
        /// 2 部分结算
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 账户类型ID
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 冲销类型(sys_dictionary.CODE:FSCHARGEOFFFLAG)
        /// 【异步收款冲销标识】0 未冲销 1 部分冲销 2 全部冲销
        /// </summary>
        public int WriteOff { get; set; }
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
        public int Reconciliation { get; set; }
        /// <summary>
        /// 单据修改审批的状态
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 多账户账户种类明细表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据表体
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }
        /// <summary>
        /// 自定义单据表头Output
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义单据表体Output
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 导入处理方式
        /// </summary>
        public int ImportType { get; set; } = -999;

    }

    /// <summary>
    /// 委外加工应收单详细输出
    /// </summary>
    [CreateMapFrom(typeof(AddebtBillDetailOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]//增加此特性返回Json对象属性为小写
    public class AddebtBillDetailOutput : BillBase_DetailsModel
    {
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 供应商编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 团号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 本币金额(该明细行金额汇总数据)
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 该明细行本币结算总金额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 该明细行原币结算总金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 期初未结算额(本币)——其值等于明细金额(NTOTAL)-明细已核销已结算金(NCOMPLETETOTAL)
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 期初未结算额(原币)——其值等于明细金额(NTOTAL)-明细已核销已结算金(NCOMPLETETOTAL)
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// (明细)冲销总额(本币)
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// (明细)冲销额(原币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 付款期限
        /// </summary>
        public int? AlertDay { get; set; }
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
        /// 单据明细类型
        /// 【默认应付单(201)】
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 单据明细审批修改状态
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
