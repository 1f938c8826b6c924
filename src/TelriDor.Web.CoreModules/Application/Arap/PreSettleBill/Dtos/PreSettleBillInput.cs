using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos
{
    /// <summary>
    /// Input for saving a pre-settlement bill. It is mapped onto PreSettleBillEntity, and the
    /// header, detail and user-defined validators run against it besides the data annotations
    /// below.
    /// </summary>
    [CreateMapTo(typeof(PreSettleBillEntity))]
    [Validator(typeof(Validation.PreSettleBillHeaderValidator))]
    [Validator(typeof(Validation.PreSettleBillDetailValidator))]
    [Validator(typeof(CommonModules.Validation.UserParam.BillDefineValidator))]
    public class PreSettleBillInput : BillEntityDto
    {
        /// <summary>
        /// Sets nothing, so Details, UserDefineIndex and UserDefineDetail stay null until the
        /// caller fills them. The detail validator rejects a null or empty Details list.
        /// </summary>
        public PreSettleBillInput()
        {
        }

        /// <summary>
        /// 存库对应ID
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
        /// 单据类型        
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        /// <summary>
        /// Display name passed along with DealBID. The header validator checks the two together as
        /// the trading partner.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>        
        /// 客户ID        
        /// </summary>
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }
        /// <summary>
        /// Checked together with BID as the settlement partner. If third-party pay is not
        /// configured, the header validator overwrites BID with DealBID before checking it.
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>        
        /// 经手人        
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// Name passed to the handler validator along with EID.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>        
        /// 所属部门        
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// Name passed to the department validator along with DID.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>        
        /// 所属机构        
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// Name passed to the branch validator along with SID. The branch is the first reference
        /// the header validator checks.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// Currency id, with no Required attribute. When it is null, the header validator checks
        /// currency 0 instead, together with CFullName.
        /// </summary>
        public int? CID { get; set; }

        //结算币种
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
        /// Lower-case name kept as it stands. Renaming it may change how the bound field name
        /// matches.
        /// </summary>
        public string makername { get; set; }

        /// <summary>        
        /// 审核人        
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>        
        /// 记账人        
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// Display names for Reviser and Poster. No validator shown here reads them.
        /// </summary>
        public string ReviserName { get; set; }
        public string PosterName { get; set; }

        /// <summary>        
        /// 制单日期        
        /// </summary>
        public System.DateTime CreateDate { get; set; }

        /// <summary>        
        /// 最后修改时间        
        /// </summary>
        public System.DateTime LastUpdateTime { get; set; }

        /// <summary>        
        /// 审核时间        
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>        
        /// 记账时间        
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>        
        /// 本位币金额        
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>        
        /// 原币金额        
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>        
        /// 本币优惠金额        
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>        
        /// 原币优惠金额        
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>        
        /// 往来单位ID        
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>        
        /// 核销类型        
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>        
        /// 核销金额        
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>        
        /// 核销原币金额        
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>        
        /// 完全匹配金额        
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>        
        /// 完全匹配原币金额        
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>        
        /// 核销用        
        /// </summary>
        public int? Period { get; set; }

        /// <summary>        
        /// 摘要        
        /// </summary>
        public string Explain { get; set; }

        /// <summary>        
        /// 备注        
        /// </summary>
        public string Comment { get; set; }

        /// <summary>        
        /// 冲红原因        
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>        
        /// 草稿        
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>        
        /// 审批状态        
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>        
        /// 单据状态        
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>        
        /// 是否年初应收单        
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>        
        /// 是否系统初始化单        
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>        
        /// 是否冻结资金        
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>        
        /// 结算方式        
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// Carried into the entity as is. Nothing shown here checks it.
        /// </summary>
        public int? SettleState { get; set; }

        /// <summary>
        /// Carried into the entity as is.
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// Carried into the entity as is.
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>        
        /// 核销状态        
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>        
        /// 最后核销日期        
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }

        /// <summary>        
        /// 往来核对        
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// Carried into the entity as is.
        /// </summary>
        public int? Reconciliation { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 是否保存并关闭
        /// </summary>
        public int SaveType { get; set; }

        /// <summary>
        /// Account lines of the bill. Validation needs at least one line, and each line needs an
        /// account and a non-zero original-currency amount.
        /// </summary>
        public List<PreSettleBillInputDetail> Details { get; set; }

        /// <summary>
        /// User-defined header fields, checked by BillDefineValidator.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// User-defined detail rows.
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Attached file ids in a single string.
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 是否跳过保存
        /// </summary>
        public bool IfSkipSave { get; set; } = false;

        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 是否跳过审核
        /// </summary>
        public bool IfSkipAudit { get; set; } = false;

    }

    /// <summary>        
    /// GR_ARAPZD        
    /// </summary>
    [CreateMapTo(typeof(PreSettleBillDetailEntity))]
	public class PreSettleBillInputDetail
    {
        /// <summary>
        /// Zero-based grid row of the line. The validators add 1 to it for both the row number in
        /// error messages and the row index of the error, so row 0 is reported as line 1.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>        
        /// 单据表头编号        
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>        
        /// 单据类型        
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>        
        /// 摘要        
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// Account id, checked together with fullname by the account validator.
        /// </summary>
        public int? AID { get; set; }

        public string AFullName { get; set; }

        /// <summary>
        /// Account code. It must be non-empty, and row errors from the account check point to this
        /// field.
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// Account name. It must be non-empty and is passed with AID to the account check.
        /// </summary>
        public string fullname { get; set; }

        /// <summary>        
        /// 金额        
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>        
        /// 组号        
        /// </summary>
        public int? TeamNo { get; set; }

        /// <summary>        
        /// 单据表体编号        
        /// </summary>
        public int? ID { get; set; }

        /// <summary>        
        /// 部门        
        /// </summary>
        public int? SID { get; set; }

        /// <summary>        
        /// VIPID        
        /// </summary>
        public int? VipID { get; set; }

        /// <summary>        
        /// 对应单据类型        
        /// </summary>
        public int? OrderBillType { get; set; }

        /// <summary>
        /// 对应单据Id
        /// </summary>
        public int? OrderBillId { get; set; } = -1;

        /// <summary>
        /// 对应单据NumberId
        /// </summary>
        public long? OrderBillNumberID { get; set; } = -1;

        /// <summary>        
        /// 原币金额        
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>        
        /// 单据中数据的显示顺序        
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>        
        /// 草稿        
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>        
        /// 红字标记        
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>        
        /// 是否系统初始化单        
        /// </summary>
        public bool IsIni { get; set; }
    }
}
