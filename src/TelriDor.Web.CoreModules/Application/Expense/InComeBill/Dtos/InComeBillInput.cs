using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos
{
    /// <summary>
    /// Mapped onto InComeBillEntity; the three attached validators run besides the Required and
    /// StringLength checks below, the header one checking referenced records and amount limits, the
    /// detail one checking each line.
    /// </summary>
    [CreateMapTo(typeof(InComeBillEntity))]
    [Validator(typeof(InComeBillHeaderValidator))]
    [Validator(typeof(InComeBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class InComeBillInput: BillEntityDto
    {
        /// <summary>
        /// Bill number key of the document; the detail lines carry the same value in their nullable
        /// BillNumberId.
        /// </summary>
        public long BillNumberID { get; set; }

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
        /// Bill type of the document; each detail line also carries its own BillType.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        /// <summary>
        /// Display name of DealBID, passed to the header validator together with the ID when the
        /// referenced unit is checked.
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 结算单位ID
        /// </summary>
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }
        /// <summary>
        /// Display name of BID, handed to the same unit check as DealBName but under the "bid"
        /// field key.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 是否多账户
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 公有多账户数据
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 收款账目ID
        /// </summary>
        public int? AID { get; set; }
        /// <summary>
        /// Display name of the receiving account AID; the header validator requires AID exactly
        /// when NTotalInMoney is nonzero.
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// Display name of EID, passed to the handler check together with the ID.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// Display name of DID, passed to the department check together with the ID.
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// Display name of SID, passed to the branch check together with the ID.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 核算币种ID
        /// </summary>
        public int? CID { get; set; }
        /// <summary>
        /// Display name of CID; a null CID is sent to the currency check as 0.
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 标准汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// Name of the maker; kept lower-case as it stands.
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// 复核人
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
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
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        /// <summary>
        /// 实收总额
        /// </summary>
        public decimal? TotalInMoney { get; set; }
        /// <summary>
        /// 实收总额原币
        /// </summary>
        public decimal? NTotalInMoney { get; set; }
        /// <summary>
        /// 付款折扣金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// 折扣原币金额
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// 已结算金额
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// 已核销原币金额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        /// <summary>
        /// 核销单位
        /// </summary>
        public int? ChargeOffBID { get; set; }
        /// <summary>
        /// 核销类型（1 普通核销 2退货核销）
        /// </summary>
        public int? ChargeOffType { get; set; }
        /// <summary>
        /// 已核销金额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }
        /// <summary>
        /// 原币已核销金额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }
        /// <summary>
        /// 预算期间
        /// </summary>
        public int? Period { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Free text carried beside Comment; no validator here reads it.
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool? Draft { get; set; }
        /// <summary>
        /// 是否止付
        /// </summary>
        public int? IfStopMoney { get; set; }
        /// <summary>
        /// 已审批标志
        /// </summary>
        public int? IfAudit { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 年结单
        /// </summary>
        public int? IfYearBill { get; set; }
        /// <summary>
        /// 是否是期初数据
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int? SettleStyle { get; set; }
        /// <summary>
        /// 收付标志位
        /// </summary>
        public int? SettleState { get; set; }
        /// <summary>
        /// 现金流量 Atid
        /// </summary>
        public int? Atid { get; set; }
        /// <summary>
        /// 应收应付科目ID
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 清账标志
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 清账日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 对帐标志0未对帐1已对帐
        /// </summary>
        public int? IsCheckAccount { get; set; }
        /// <summary>
        /// 往来对账
        /// </summary>
        public int? Reconciliation { get; set; }
        /// <summary>
        /// 是否修改审核单据(0 不修改审核单据 1 修改审核单据)"
        /// </summary>
        public int? ModifyAuditBill { get; set; }
        /// <summary>
        /// 结算逾期告警
        /// </summary>
        public int? AlertDay { get; set; }=9999;
        
        /// <summary>
        /// 单据详情
        /// </summary>
        public List<InComeBillInputDetail> Details { get; set; }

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
        public int? ImportType { get; set; } = -999;
    }
}
