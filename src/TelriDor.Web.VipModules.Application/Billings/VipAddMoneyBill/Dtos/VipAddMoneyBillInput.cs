/*
 * Carries a member-card top-up bill as a client sends it to the app service's Save, Pass and
 * Auditing methods. Those methods validate it, rewrite several fields in place, and then map it
 * onto VipAddMoneyBillEntity. Data annotations and the attached header validator decide IsValid
 * before any other work starts. Totals arrive in the n-prefixed fields and are copied into the
 * plain total fields during preparation, so plain totals sent by a client are replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos.Validation;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain;
using Galbenia;
namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos
{
    /// <summary>
    /// The service maps the prepared input to this entity type through these attribute maps, so the
    /// field values present after preparation are what the domain service receives.
    /// </summary>
    [CreateMapTo(typeof(VipAddMoneyBillEntity))]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.ValidatorAttribute(typeof(VipAddMoneyBillHeaderValidator))]
    public class VipAddMoneyBillInput : BillEntityDto
    {

        /// <summary>
        /// Auditing refuses a null or non-positive value with an error saying the bill must already
        /// be saved.
        /// </summary>
        public long? BillNumberId { get; set; }
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        /// <summary>
        /// Required on a nullable int rejects a missing value, so a request without vipid fails
        /// validation and returns before any preparation.
        /// </summary>
        [Required(ErrorMessage = "会员卡号不能为空！")]
        public int? vipid { get; set; }
        /// <summary>
        /// Preparation calls ToString on this for the generated comment, so it is read even when a
        /// comment is supplied.
        /// </summary>
        public string VipCardCode { get; set; }
        public BillType BillType { get; set; }
        public Int32? BID { get; set; }
        public string BFullName { get; set; }
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// When this is null or empty and AID is set and non-zero, preparation builds the list from
        /// AID at a rate of 1.00 and takes TotalInMoney from the converted total.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Set to 9999 during preparation when no value is given.
        /// </summary>
        public Int32? AlertDay { get; set; }
        public Int32? AID { get; set; }
        public string AFullName { get; set; }
        public Int32? DealBID { get; set; }
        public string DealFullName { get; set; }
        public Int32? EID { get; set; }
        public string EFullName { get; set; }
        public Int32? DID { get; set; }
        public string DFullName { get; set; }
        public Int32? SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// Overwritten with the id looked up from MakerName whenever MakerName is non-empty;
        /// Auditing passes it to the maker audit, with null sent as 0.
        /// </summary>
        public Int32? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public int? Poster { get; set; }
        public System.DateTime CreateDate { get; set; }
        public System.DateTime LastUpdateTime { get; set; }
        public System.DateTime CheckTime { get; set; }
        public System.DateTime Posttime { get; set; }
        /// <summary>
        /// TotalMoney, TotalInMoney and PreferenceMoney are replaced during preparation by their
        /// n-prefixed counterparts, or by 0 where those are null.
        /// </summary>
        public decimal? TotalMoney { get; set; }
        public decimal? TotalInMoney{ get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// Each non-null n-amount is normalised with ToTotal before it is copied to its plain
        /// field; nTotalMoney also goes into the bill operation logs.
        /// </summary>
        public decimal? nTotalMoney { get; set; }
        public decimal? nTotalInMoney { get; set; }
        /// <summary>
        /// 优惠 本位币
        /// </summary>
        public decimal? nPreferenceMoney { get; set; }
        public Int32? Period { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// When this is empty and the automatic summary setting is on, preparation fills it with
        /// generated text; when it is empty and the setting is off, it becomes an empty string.
        /// </summary>
        public string Comment { get; set; }
        public string RedReason { get; set; }
        /// <summary>
        /// In Auditing, automatic posting after an approved audit happens only when this is false.
        /// </summary>
        public bool Draft { get; set; }
        public int? IfAudit { get; set; }
        /// <summary>
        /// 是否蓝字
        /// </summary>
        public Int32? RedWord { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public Int32? SettleStyle { get; set; }
        /// <summary>
        /// 是否现结
        /// </summary>
        public Int32? SettleState { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        public Int32? ATID { get; set; }
        /// <summary>
        /// 往来对象账套科目 科目ID
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 应收/应付核销操作标记  0：未核销 1：已核销 2：冲销  3：已勾对 默认未核销
        /// </summary>
        public Int32? WriteOff { get; set; }
        /// <summary>
        /// 往来核销日期,(计算账龄用) 默认单据日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否对账 默认为false 未对账 true为对账完成，
        /// 作用：当应收类 勾对日期大于对账日期的 不允许修改单据
        /// 当删除或作废当前单据的勾对记录时，可进行修改操作
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// 往来勾对操作标记  0：未勾对 1：部分勾对 2：已勾对 默认未勾
        /// </summary>
        public Int32? Reconciliation { get; set; }
        /// <summary>
        /// 业务日期  默认单据日期
        /// </summary>
        public DateTime BillTime { get; set; }

        public string enddate { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public Decimal? vipczmoney { get; set; }
        /// <summary>
        /// 充值金额(本位币)
        /// </summary>
        public Decimal? vipczhmoney { get; set; }

        /// <summary>
        /// Defaults to -999 when the caller leaves it out.
        /// </summary>
        public Int32? ImportType { get; set; } = -999;
    }
}
