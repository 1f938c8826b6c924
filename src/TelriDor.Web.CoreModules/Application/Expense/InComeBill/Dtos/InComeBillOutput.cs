using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos
{
    /// <summary>
    /// Filled from InComeBillOutputEntity; EntityClass with LowerCaseKey set gives lower-case keys
    /// to the client.
    /// </summary>
    [CreateMapFrom(true, typeof(InComeBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class InComeBillOutput : BillBase_IndexModel
    {       
        /// <summary>
        /// 结算单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// Display name for BID, read back with the bill.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 是否多账户
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 附件张数
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 收款账目ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// Display name for the receiving account AID.
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// Display name for the counterparty DealBID.
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// Display name for the handler EID.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// Display name for the department DID.
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Display name for the branch SID.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 核算币种ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// Display name for the currency CID.
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 标准汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 过账员
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// Display name for Poster.
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 复核日期
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 实收总额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 实收总额原币
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 付款折扣金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 折扣原币金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 已结算金额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 已核销原币金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 核销单位
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 核销类型（1 普通核销 2退货核销）
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 已核销金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 原币已核销金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 预算期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否止付
        /// </summary>
        public int IfStopMoney { get; set; }
        /// <summary>
        /// 已审批标志
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 年结单
        /// </summary>
        public int IfYearBill { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 收付标志位
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 现金流量 Atid
        /// </summary>
        public int Atid { get; set; }
        /// <summary>
        /// 应收应付科目ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 清账标志
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 清账日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 对帐标志0未对帐1已对帐
        /// </summary>
        public int IsCheckAccount { get; set; }
        /// <summary>
        /// 往来对账
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// 结算逾期告警
        /// </summary>
        public int? AlertDay { get; set; }=9999;
        /// <summary>
        /// 公有多账户数据
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据详情
        /// </summary>
        public List<InComeBillOutputDetail> Details { get; set; }

        /// <summary>
        /// 自定义项表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
