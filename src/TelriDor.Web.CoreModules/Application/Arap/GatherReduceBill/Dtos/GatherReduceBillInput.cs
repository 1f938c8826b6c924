using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos
{
    /// <summary>
    /// 摘要:收付款单入参Dto:对应主表
    /// </summary>
    [CreateMapTo(typeof(GatherReduceBillEntity))]
    [Validator(typeof(GatherReduceBillHeaderValidator))]
    [Validator(typeof(GatherReduceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class GatherReduceBillInput: BillEntityDto
    {

        /// <summary>
        /// 字段:BillNumberID Int None 系统编码取值 PK NOT NULL
        /// </summary>
        public Nullable<long> BillNumberId { get; set; }

        /// <summary>
        /// 字段:BillDate DateTime 当前单据存在日期 单据日期宇段 CK
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 字段:BillCode VarChar 当前租户单据类型该期间存在的单据号 单据编号宇段 CK NOT NULL
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 字段:BillType Int None 单据类型 CK NOT NULL
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 字段:BID Int None 往来单位 CK
        /// </summary>
        public Nullable<int> BID { get; set; }

        /// <summary>
        /// Display name for BID, sent alongside the id so validators can report the name the user
        /// sees.
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 字段:EID Int None 营业员\业务员\核可员 CK
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public Nullable<int> EID { get; set; }

        /// <summary>
        /// EID is nullable only so that [Required] can reject a missing handler. A non-nullable int
        /// would default to 0 and always pass. The same holds for DID and SID.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 字段:DID Int None 部门 CK
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public Nullable<int> DID { get; set; }

        /// <summary>
        /// The header validator passes this display name to the department check together with DID.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 字段:DealBID Int None 合同往来单位BID CK
        /// </summary>
        public Nullable<int> DealBID { get; set; }

        /// <summary>
        /// Display name for DealBID. No attribute in this class checks it.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 字段:SID Int None 分支机构 CK NOT NULL
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public Nullable<int> SID { get; set; }

        /// <summary>
        /// The header validator passes this display name to the branch check.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 字段:CID Int None 币种 CK
        /// </summary>
        public Nullable<int> CID { get; set; }

        /// <summary>
        /// The currency check receives this name together with CID, where a null CID is replaced by
        /// 0.
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 字段:Rate Decimal None 汇率 CK NOT NULL
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public Nullable<decimal> Rate { get; set; }

        /// <summary>
        /// 字段:Maker Int None 制单人 CK
        /// </summary>
        public Nullable<int> Maker { get; set; }

        /// <summary>
        /// The lower-case name is kept as it is. AutoMapper matches members by name, so renaming it
        /// can silently stop the value from being mapped.
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 字段:Reviser Int None 修改者 CK
        /// </summary>
        public Nullable<int> Reviser { get; set; }

        /// <summary>
        /// Display name paired with Reviser.
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 字段:Poster Int None 过帐人 CK
        /// </summary>
        public Nullable<int> Poster { get; set; }

        /// <summary>
        /// Display name paired with Poster.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 字段:CreateDate DateTime 创建时间 CK NOT NULL
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 字段:LastUpdateTime TimeStamp 最后修改时间 CK NOT NULL
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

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
        public Nullable<decimal> PreferenceMoney { get; set; }

        /// <summary>
        /// 字段:NpreferenceMoney Decimal None 原币优惠金额 CK
        /// </summary>
        public Nullable<decimal> NPreferenceMoney { get; set; }

        /// <summary>
        /// 字段:ChargeOffBID Int None 冲销单位 CK
        /// </summary>
        public Nullable<int> ChargeOffBID { get; set; }

        /// <summary>
        /// 字段:ChargeOffType Int None 往来冲(结)销的方法 1-等额；2-不等额；3-实际冲结；4-上笔冲完； CK
        /// </summary>
        public Nullable<int> ChargeOffType { get; set; }

        /// <summary>
        /// 字段:ChargeOffTotal Decimal None 冲销金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> ChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:NchargeOffTotal Decimal None 原币冲销金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> NChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:CompleteTotal Decimal None 已结算金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> CompleteTotal { get; set; }

        /// <summary>
        /// 字段:NcompleteTotal Decimal None 已结算原币金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> NCompleteTotal { get; set; }

        /// <summary>
        /// 字段:Period Int None 会计期间 CK NOT NULL
        /// </summary>
        public Nullable<int> Period { get; set; }

        /// <summary>
        /// 字段:Explain NVarChar None 摘要 CK
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 字段:Comment NVarChar None 备注 CK
        /// </summary>
        public string Comment { get; set; }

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
        public Nullable<int> IfAudit { get; set; }

        /// <summary>
        /// 字段:RedWord Int None 红单标记,0 表示蓝单，1 表示红单 NOT NULL
        /// </summary>
        public Nullable<int> RedWord { get; set; }

        /// <summary>
        /// 字段:IfYearBill Bit None 是否年初往来 NOT NULL
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 字段:IsIni Bit None 是否期初余额 CK NOT NULL
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 字段:IfStopMoney Bit None 是否影响业务員经验值 CK NOT NULL
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 字段:SettleStyle Int None 结算方式 可以是净额、收支 CK
        /// </summary>
        public Nullable<int> SettleStyle { get; set; }

        /// <summary>
        /// 字段:SettleState Int None 结算状态, 如不结算、已结算、部分结算 CK
        /// </summary>
        public Nullable<int> SettleState { get; set; }

        /// <summary>
        /// 字段:ATID Int None 账户类型 CK NOT NULL
        /// </summary>
        public Nullable<int> ATID { get; set; }

        /// <summary>
        /// 字段:ARAPACID Int None 租户结算方式 CK
        /// </summary>
        public Nullable<int> ARAPACID { get; set; }

        /// <summary>
        /// 字段:WriteOff Int None 是否核销 NOT NULL
        /// </summary>
        public Nullable<int> WriteOff { get; set; }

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
        public Nullable<int> Reconciliation { get; set; }

        /// <summary>
        /// 字段:BillTime DateTime None 业务时间 CK NOT NULL
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 标记这张单据是通过“修改审核单据”新增的
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 多账户信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// The detail validator rejects the bill when this list is null or empty. Every row must
        /// have a non-zero NTotal and a present Total.
        /// </summary>
        public List<GatherReduceBillInputDetail> Details { get; set; }

        /// <summary>
        /// 单据自定义付款索引列Model
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// Custom-field rows that go with UserDefineIndex. The type carries BillDefineValidator
        /// among its validators.
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件IDList
        /// </summary>
        public string FileIDList { get; set; }

        ///<summary>
        ///单据数据来源
        ///</summary>
        public int? ImportType { get; set; } = -999;
    }
}
