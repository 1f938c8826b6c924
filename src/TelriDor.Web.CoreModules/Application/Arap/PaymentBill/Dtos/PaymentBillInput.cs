using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.Validation;
using UserDefineIndexDto = TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto;
using UserDefineDetailDto = TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto;

namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos
{
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CommonModules.Validation.UserParam;
    using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;

    /// <summary>
    /// Input for saving a payment bill. AutoMapper maps it onto PaymentBillEntity, so a property
    /// only reaches the entity if the entity has a member the mapper can match. The header, detail
    /// and user-defined-field validators listed here run against this model before mapping.
    /// </summary>
    [CreateMapTo(typeof(PaymentBillEntity))]
    [Validator(typeof(PaymentBillHeaderValidator))]
    [Validator(typeof(PaymentBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class PaymentBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据主索引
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
        /// 收付款类别
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 客户内码
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 全称（客户）
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 往来客户内码
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 往来客户名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 经办人内码
        /// </summary>
        public int? EID { get; set; }

        /// <summary>
        /// 经办人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        public int? DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 优惠内码（显示用）
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 名称（AR_PreferenceMoney1 中优惠名称）
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币别内码
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 币别名称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// Display name of the maker, carried next to the Maker id. Both need to stay in step when
        /// the bill is built on the client.
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 金额合计（本位币）
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 金额合计（单据币）
        /// </summary>
        public decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 折扣金额（本位币）
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 折扣金额（单据币）
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 账期天数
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
        /// 是否年初单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初单据
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int? SettleState { get; set; }

        /// <summary>
        /// 科目内码
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 应收应付发生额内码
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 核销状态
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 核销往来客户
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销方式
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 核销金额（本位币）
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 核销金额（单据币）
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 发票折抵金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// Invoice write-off amount in bill currency, the partner of CompleteTotal. Keep the two
        /// paired when either is renamed, because mapping matches by name.
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// Reconciliation check flag sent by the client. Nothing in this model reads it, so any
        /// effect comes from code that consumes the entity or the input.
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// Starts at -999 rather than null. A bill that never sets an import type can then be told
        /// apart from one that sets 0. The output model uses the same default.
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 对账状态
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// Multiple-account split for the bill. It is a list of shared entity rows, not a DTO, so
        /// it passes to the entity without conversion.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Payment lines. This may be null when the client sends none, so anything iterating it
        /// must allow for null.
        /// </summary>
        public List<PaymentBillDetailInput> Details { get; set; }

        /// <summary>
        /// Write-offs against goods lines, one row per goods line written off against this payment.
        /// </summary>
        public List<CompleteTotalByGoodsInput> GoodsDetails { get; set; }

        /// <summary>
        /// Write-offs against whole bills. The lower-case name is what the client posts and what
        /// the mapper matches on. Renaming it changes both the expected request field and the
        /// mapping.
        /// </summary>
        public List<CompleteTotalByBillInput> billDetails { get; set; }

        /// <summary>
        /// Header-level user-defined fields. BillDefineValidator checks this model, and these
        /// fields are among what it can see.
        /// </summary>
        public UserDefineIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// Line-level user-defined fields, kept separate from Details.
        /// </summary>
        public List<UserDefineDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Attachment id list as a single string, not a collection. The format is whatever the
        /// caller and the consumer agree on.
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// Defaults to false, so a request only gets whole-bill modify behaviour when it asks for
        /// it.
        /// </summary>
        public bool IsAllModify { get; set; } = false;

        /// <summary>
        /// 业务相关内码
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 初始余额类型,0:常规 2:供应商 3:客户 4员工
        /// </summary>
        public int IsAssetInit { get; set; }

    }

    /// <summary>
    /// One payment line, mapped onto PaymentBillDetailEntity.
    /// </summary>
    [CreateMapTo(typeof(PaymentBillDetailEntity))]
    public class PaymentBillDetailInput
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据主索引
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 科目内码
        /// </summary>
        public int? AID { get; set; }

        /// <summary>
        /// 科目编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 收付金额（本位币）
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 团号
        /// </summary>
        public int? TeamNo { get; set; }
        /// <summary>
        /// 客户内码
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 优惠内码
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 会员内码
        /// </summary>
        public int? VipID { get; set; }

        /// <summary>
        /// 来源类型（订单类型）
        /// </summary>
        public int? OrderBillType { get; set; }

        /// <summary>
        /// 订单内码
        /// </summary>
        public int? OrderBillId { get; set; } = -1;

        /// <summary>
        /// 单据编号
        /// </summary>
        public long? OrderBillNumberID { get; set; } = -1;

        /// <summary>
        /// 外币收付金额
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 标识位
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 是否初始
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 币别
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// Per-line attachments. The explicit null keeps the default the same as an unset string.
        /// </summary>
        public string FileIDList { get; set; } = null;

    }

    /// <summary>
    /// One goods-line write-off, mapped onto CompleteTotalByGoodsEntity. Quantities and amounts are
    /// nullable, so a missing value stays null instead of becoming 0.
    /// </summary>
    [CreateMapTo(typeof(CompleteTotalByGoodsEntity))]
    public class CompleteTotalByGoodsInput
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 付款内码
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 核销往来
        /// </summary>
        public long? GoodsBillNumberID { get; set; }

        /// <summary>
        /// 核销付款
        /// </summary>
        public long? MoneyBillNumberID { get; set; }

        /// <summary>
        /// 入入出，1 入、2出
        /// </summary>
        public int? InOrOut { get; set; }

        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal? CompleteQTY { get; set; }

        /// <summary>
        /// 未核销数量
        /// </summary>
        public decimal UnCompleteQTY { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 品牌内码
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 0=无水线，1=数量、金额，2=大货品牌
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 往来单据内码
        /// </summary>
        public int? GoodsBillID { get; set; }

        /// <summary>
        /// 核销金额（本位币）
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 未核销金额（本位币）
        /// </summary>
        public decimal NUnCompleteTotal { get; set; }

        /// <summary>
        /// 核销金额（单据币）
        /// </summary>        
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 往来单据类型
        /// </summary>
        public int? BillType { get; set; }

        /// <summary>
        /// 标识位
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 生成单据的经办人内码
        /// </summary>
        public int? EId { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 未税单价（本位币）
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 币别内码
        /// </summary>
        public int CID { get; set; }


    }

    /// <summary>
    /// One bill-level write-off, mapped onto CompleteTotalByBillEntity. It links a goods bill
    /// (GoodsBillNumberID) to a money bill (MoneyBillNumberID).
    /// </summary>
    [CreateMapTo(typeof(CompleteTotalByBillEntity))]
    public class CompleteTotalByBillInput
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 往来单据的主索引，系统生成
        /// </summary>
        public long? GoodsBillNumberID { get; set; }

        /// <summary>
        /// 付款单据的主索引，系统生成
        /// </summary>
        public long? MoneyBillNumberID { get; set; }

        /// <summary>
        /// 核销金额（本位币）
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 付款内码
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// Handler id and name of the written-off bill, carried for display.
        /// </summary>
        public int? EID { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// 核销金额（单据币）
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 未核销金额
        /// </summary>
        public decimal NUnCompletetotal { get; set; }

        /// <summary>
        /// 往来单据内码
        /// </summary>
        public int? GoodsBillID { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int? BillType { get; set; }

        /// <summary>
        /// 标识位
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// Currency id of the written-off bill. It is not nullable, so a missing value binds as 0.
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// Counterpart customer id and name on the written-off bill.
        /// </summary>
        public int? DealBID { get; set; }

        public string DealBName { get; set; }
    }
}
