using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos
{
    /// <summary>
    /// 摘要:收付款单出参Dto:对应主表
    /// </summary>
    [CreateMapFrom(typeof(GatherReduceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class GatherReduceBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 字段:BID Int None 往来单位 CK
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// In the output the ids are non-nullable ints. A value that was null on input therefore
        /// reads back as 0, not as missing.
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 字段:EID Int None 营业员\业务员\核可员 CK
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Display name paired with EID.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 字段:DID Int None 部门 CK
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// Display name paired with DID.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 字段:DealBID Int None 合同往来单位BID CK
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// Display name paired with DealBID. A DealBID of 0 means no contract counterparty is set.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 单据是否带有附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 字段:SID Int None 分支机构 CK NOT NULL
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Display name paired with SID.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 字段:CID Int None 币种 CK
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// On output this member is named CName, while the input names it CFullName. Code that maps
        /// between the two must account for the different names.
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 字段:Rate Decimal None 汇率 CK NOT NULL
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 字段:Poster Int None 过帐人 CK
        /// </summary>
        public int Poster { get; set; }

        public string PosterName { get; set; }

        /// <summary>
        /// 字段:CheckTime DateTime 审核时间 CK NOT NULL
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 字段:Posttime DateTime 过帐时间 CK NOT NULL
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 字段:TotalMoney Decimal None 金额 CK NOT NULL
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 字段:NtotalMoney Decimal None 原币金额 CK NOT NULL
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 字段:PreferenceMoney Decimal None 优惠金额 CK
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 字段:NpreferenceMoney Decimal None 原币优惠金额 CK
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 字段:ChargeOffBID Int None 冲销单位 CK
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 字段:ChargeOffType Int None 往来冲(结)销的方法 1-等额；2-不等额；3-实际冲结；4-上笔冲完； CK
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 字段:ChargeOffTotal Decimal None 冲销金额 CK 非空时默认为0
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:NchargeOffTotal Decimal None 原币冲销金额 CK 非空时默认为0
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:CompleteTotal Decimal None 已结算金额 CK 非空时默认为0
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 字段:NcompleteTotal Decimal None 已结算原币金额 CK 非空时默认为0
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 字段:Period Int None 会计期间 CK NOT NULL
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 字段:RedReason VarChar None 红色原因 CK
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 字段:Draft Bit None 是否草稿 CK NOT NULL
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 字段:IfAudit Int None 是否审核 0-未审核；1-已审核 CK NOT NULL
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 字段:RedWord Int None 红单标记,0 表示蓝单，1 表示红单 NOT NULL
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 字段:IfYearBill Bit None 是否年初往来 NOT NULL
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 字段:IfStopMoney Bit None 是否影响业务員经验值 CK NOT NULL
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 字段:SettleStyle Int None 结算方式 可以是净额、收支 CK
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 字段:SettleState Int None 结算状态, 如不结算、已结算、部分结算 CK
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 字段:ATID Int None 账户类型 CK NOT NULL
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 字段:ARAPACID Int None 租户结算方式 CK
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 字段:WriteOff Int None 是否核销 NOT NULL
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 字段:WriteOffDate DateTime 核销日期 CK NOT NULL
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 字段:IsCheckAccount Bit None 是否对账 NOT NULL
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 字段:Reconciliation Int None 对账情况 CK NOT NULL
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 标记这张单据是通过“修改审核单据”新增的
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 多账户信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Rows come back as AddebtBillDetailOutput. Unlike the input rows, its amounts are
        /// non-nullable, so a stored null reads as 0.
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 单据自定义筛选索引列Model
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// Output counterpart of the input's UserDefineDetail. It uses entity types rather than DTO
        /// types.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 单据数据来源
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
