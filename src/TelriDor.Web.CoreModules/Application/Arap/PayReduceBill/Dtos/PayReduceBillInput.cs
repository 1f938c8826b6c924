/*
 * Carries one reduce bill into PayReduceBillAppService: its header fields, totals, Details lines,
 * MultAType entries, and header and body user-defined values. The class attributes map it onto
 * PayReduceBillEntity and attach header, detail and bill-define validators. The property
 * attributes require bill date, handler, department, branch, rate and a bill code of at most 200
 * characters; Save and Pass stop with the validation result when IsValid is false. The service
 * then overwrites the money totals, PreferenceMoney, Comment and Maker, plus the settlement fields
 * for IsIni bills. It also reads Details[0], so Details must hold at least one line.
 */
using System;
using System.Collections.Generic;
using Galbenia;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BillPublicService.MultipleAccount;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Auditing;

namespace TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos
{
    /// <summary>
    /// 减免单据输入
    /// </summary>
    [CreateMapTo(typeof(PayReduceBillEntity))]
    [Validator(typeof(PayReduceBillHeaderValidator))]
    [Validator(typeof(PayReduceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class PayReduceBillInput : BillEntityDto
    {
        /// <summary>
        /// Only ImportType is given a starting value. The other nullable properties and the lists
        /// start as null, the bools as false and each DateTime as DateTime.MinValue, so the
        /// Required checks on the ids and Rate fail unless the caller sets them. The service's
        /// CaculateMoney loops over Details with no null check, so an input left with a null
        /// Details throws inside Save or Pass and comes back as an exception result rather than a
        /// validation message.
        /// </summary>
        public PayReduceBillInput()
        {
            // ImportType is an int?, but it starts at -999 rather than null. An input whose
            // ImportType is never assigned therefore still holds -999 when the service maps it,
            // and any check for null sees a value instead.
            ImportType = -999;
        }
        /// <summary>
        /// 单据编码 唯一
        /// </summary>
        public long? BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号 唯一
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 往来单位简称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门简称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 往来对象编码
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 往来对象名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 分支机构编码
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 货币编码
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 货币名称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 货币汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// 制单人Id
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人姓名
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
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 过账人姓名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 保存日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 原币合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本位币合计金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 原币优惠金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 本位币优惠金额
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 核销人
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// 核销金额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 本位币核销金额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>
        /// 完成金额
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 本位币完成金额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 帐期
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
        /// 审核状态
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 红冲标识
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 是否是年初建账标识，默认false
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 年初建账用
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否停用计价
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
        /// 多专项ID
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 年度应收应付计提方案ID
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 是否已核销
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否是对账单
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 对账单标识
        /// </summary>
        public int? Reconciliation { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 如果是审核不能修改，已有流程在修改中
        /// -1表示审核中,1表示审核完成,0表示没有单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 多专项单据
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<PayReduceBillInputDetail> Details { get; set; }
        /// <summary>
        /// 表头自定义参数
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 表体自定义参数
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 附件ID列表，','隔开
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; }

    }
}
