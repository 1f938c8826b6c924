/*
 * Carries a bill as entered by the client. The header has Ids with display names for unit,
 * handler, department, paying unit, branch and currency, amounts in local and original currency,
 * and status flags, and the Details list holds the rows. The class attributes map it to
 * PayAddBillEntity and attach header, detail and user-define validators, alongside the
 * DataAnnotations on BillDate, BillCode, EID, DID, SID and Rate. PayAddBillHeaderValidator reads
 * the header Ids with their names. PayAddBillDetailValidator walks Details and may write AlertDay
 * back into a row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos
{
    /// <summary>
    /// Fields marked [Required], such as EID, DID, SID and Rate, are nullable, so an omitted value
    /// stays null and fails the check instead of becoming 0. ImportType is -999 whenever the client
    /// leaves it out.
    /// </summary>
    [CreateMapTo(typeof(PayAddBillEntity))]
    [Validator(typeof(PayAddBillHeaderValidator))]
    [Validator(typeof(PayAddBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class PayAddBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据Id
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
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        //摘要：
        //     往来单位Id
        public int? BID { get; set; }
        public string BFullName { get; set; }


        //
        // 摘要：
        //     经手人Id
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// Passed with EID to the handler check in PayAddBillHeaderValidator.
        /// </summary>
        public string EFullName { get; set; }

        //
        // 摘要：
        //     部门Id
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// Passed with DID to the department check, which runs after the handler check.
        /// </summary>
        public string DFullName { get; set; }

        //摘要：
        //     付款单位Id
        public int? DealBID { get; set; }
        public string DealBName { get; set; }

        //
        // 摘要：
        //     分支机构Id
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// Passed with SID to the branch check, which is the first check the header validator
        /// makes.
        /// </summary>
        public string SFullName { get; set; }


        //
        // 摘要：
        //     结算币别Id
        public int? CID { get; set; }
        /// <summary>
        /// Passed with CID to the currency check; a null CID reaches that check as 0.
        /// </summary>
        public string CFullName { get; set; }

        //
        // 摘要：
        //     汇率
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        //
        // 摘要：
        //     制单人Id
        public int? Maker { get; set; }
        /// <summary>
        /// Lower-case as it stands; PayAddBillOutput uses the same spelling.
        /// </summary>
        public string makername { get; set; }
        //
        // 摘要：
        //     复核人
        public int? Reviser { get; set; }

        //
        // 摘要：
        //     记账人Id
        public int? Poster { get; set; }
        /// <summary>
        /// Display names for the Reviser and Poster Ids above.
        /// </summary>
        public string ReviserName { get; set; }
        public string PosterName { get; set; }

        //
        // 摘要：
        //     创建时间
        public DateTime CreateDate { get; set; }

        //
        // 摘要：
        //     最后修改时间
        public DateTime LastUpdateTime { get; set; }

        //
        // 摘要：
        //     审核时间
        public DateTime CheckTime { get; set; }

        //
        // 摘要：
        //     记账时间
        public DateTime Posttime { get; set; }

        //
        // 摘要：
        //     本币总金额
        public decimal TotalMoney { get; set; }

        //
        // 摘要：
        //     原币金额
        public decimal NTotalMoney { get; set; }

        //
        // 摘要：
        //     优惠金额
        public decimal? PreferenceMoney { get; set; }

        //
        // 摘要：
        //     原币优惠金额
        public decimal? NPreferenceMoney { get; set; }

        //
        // 摘要：
        //     核销的单据Id
        public int? ChargeOffBID { get; set; }

        //
        // 摘要：
        //     核销的单据类型
        public int? ChargeOffType { get; set; }

        //
        // 摘要：
        //     本币核销金额
        public decimal? ChargeOffTotal { get; set; }

        //
        // 摘要：
        //     原币核销金额
        public decimal? NChargeOffTotal { get; set; }
        //
        // 摘要：
        //     本币已结算金额
        public decimal? CompleteTotal { get; set; }

        //
        // 摘要：
        //     原币已结算
        public decimal? NCompleteTotal { get; set; }

        //
        // 摘要：
        //     期数
        public int? Period { get; set; }

        //
        // 摘要：
        //     备注
        public string Explain { get; set; }

        //
        // 摘要：
        //     注释
        public string Comment { get; set; }

        //
        // 摘要：
        //     红冲原因
        public string RedReason { get; set; }

        //
        // 摘要：
        //     是否草稿

        public bool Draft { get; set; }

        //
        // 摘要：
        //     是否审核
        public int? IfAudit { get; set; }

        //
        // 摘要：
        //     是否红单
        public int? RedWord { get; set; }

        //
        // 摘要：
        //     标识是否年结单据
        public bool IfYearBill { get; set; }

        //
        // 摘要：
        //     标识是否期初单据
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否已经停止计息
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int? SettleState { get; set; }

        /// <summary>
        /// 账类Id
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 快捷Id
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 已核销次数
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 最后核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 标志单据是否已对账
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 单据对账状态
        /// </summary>
        public int? Reconciliation { get; set; }

        /// <summary>
        /// 录单日期
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 默认0.表示已审核单据，>0.表示已修改单据，-1.表示已修改并已审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }


        /// <summary>
        /// 多类型账类
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Must hold at least one row: a null or empty list fails detail validation with a row-1
        /// error keyed to usercode. The rows are then checked in list order, and checking stops at
        /// the first failing row.
        /// </summary>
        public List<PayAddBillInputDetail> Details { get; set; }


        /// <summary>
        /// Custom-field values for the header, and in UserDefineDetail for the detail rows, kept
        /// apart from the fixed fields above.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        //附件Id【格式：id1,id2,id3】
        public string FileIDList { get; set; }
        /// <summary>
        /// 是否期初资料
        /// </summary>
        public int IsAssetInit { get; set; }
        /// <summary>
        /// 导入进度类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
    }

    #region 明细
    /// <summary>
    /// 单据明细实体
    /// </summary>
    [CreateMapTo(typeof(PayAddBillDetailEntity))]
    public class PayAddBillInputDetail       
    {
        /// <summary>
        /// Zero-based position of the row. The validators add 1 when they report an error, so a row
        /// with __RowIndex 2 is reported as row 3.
        /// </summary>
        public int __RowIndex { get; set; }
        //单据Id
        public long? BillNumberId { get; set; }
        //备注
        public string Remarks { get; set; }

        //往来单位Id
        public int? BID { get; set; }

        /// <summary>
        /// Unit name passed with BID to the unit check for this row.
        /// </summary>
        public string FullName { get; set; }

        //红单
        public int? RedWord { get; set; }

        //团号
        public int? TeamNo { get; set; }

        //账类Id---账类Id=账类树Id
        public int? ID { get; set; }

        //账类分支Id
        public int? SID { get; set; }

        //总额
        public decimal? Total { get; set; }

        //外币总额
        public decimal? NTotal { get; set; }

        //已结算金额
        public decimal? CompleteTotal { get; set; }

        //外币已结算金额
        public decimal? NCompleteTotal { get; set; }

        //期初已结算金额
        public decimal? IniCompleteTotal { get; set; }

        //期初外币已结算金额
        public decimal? IniNCompleteTotal { get; set; }

        //核销金额
        public decimal? ChargeOffTotal { get; set; }

        //外币核销金额
        public decimal? NChargeOffTotal { get; set; }

        //序号
        public int? ShowOrder { get; set; }

        //是否停息
        public bool IfStopMoney { get; set; }

        //是否草稿
        public bool Draft { get; set; }

        //是否期初单据
        public bool IsIni { get; set; }
        //单据类型
        public BillType BillType { get; set; }

        /// <summary>
        /// Set to 9999 when the client omits it. If the client sends null, the detail validator
        /// writes 9999 back, and any value above 9999 is refused.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        /// <summary>
        /// Per-row state of the same ModifyAuditBillDetailState type that AddebtBillDetailOutput
        /// rows carry.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
    #endregion
}
