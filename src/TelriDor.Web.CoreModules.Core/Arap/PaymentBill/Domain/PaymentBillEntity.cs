/*
 * Defines the input model of a payment bill. The header entity carries IDs, dates, amounts and
 * state flags. It also holds lists for account lines, multi-account rows, goods-level and
 * bill-level clearing rows, and user-defined fields. The types hold data only and have no
 * behaviour, so code that fills or reads them depends only on their property names and types.
 * Money appears in pairs such as TotalMoney/NTotalMoney and PreferenceMoney/NPreferenceMoney, with
 * a Rate field on the same object.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.FileUpload;
using TelriDor.Web.CommonModules.Validation.UserDefineAuxiliary;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Arap;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    public class PaymentBillEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// Typed as the BillType enum here, while both clearing row types below store BillType as
        /// int, so copying between them needs a cast.
        /// </summary>
        public BillType BillType { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int SID { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// These are non-nullable DateTime values, so an unset LastUpdateTime, CheckTime, Posttime
        /// or WriteOffDate reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Typed as the IfAuditStatus enum here; the output model holds IfAudit as a plain int.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        /// <summary>
        /// None of the list properties has an initializer, so each one is null until assigned.
        /// Iterating an unset list throws NullReferenceException.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Each detail line carries its own SID, Draft and IsIni, separate from the header's fields
        /// of the same names.
        /// </summary>
        public List<PaymentBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 对账清单
        /// </summary>
        public List<CompleteTotalByGoodsEntity> GoodsDetails { get; set; }
        /// <summary>
        /// 引用新单据
        /// </summary>
        public List<CompleteTotalByBillEntity> BillDetails { get; set; }
        /// <summary>
        /// 提示导入
        /// </summary>
        public int ImportType { get; set; } = -999;
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// File IDs travel as one string rather than as a list.
        /// </summary>
        public string FileIDList { get; set; }
    }

    public class PaymentBillDetailEntity
    {
        public long BillNumberID { get; set; }
        public int AID { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public int VipID { get; set; }
        public int OrderBillType { get; set; }
        /// <summary>
        /// OrderBillId and OrderBillNumberID start at -1, not 0, so a detail built without setting
        /// them carries -1 in both.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public int OrderBillNumberID { get; set; } = -1;
        public decimal NTotal { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
    }

    /// <summary>
    /// 核销清单
    /// </summary>
    public class CompleteTotalByGoodsEntity
    {
        /// <summary>
        /// Nullable here, unlike the non-nullable __RowIndex of CompleteTotalByBillEntity, so a
        /// goods row can arrive with no row index at all.
        /// </summary>
        public int? __RowIndex { get; set; }
        public int ID { get; set; }
        public int GoodsBillNumberID { get; set; }
        public int MoneyBillNumberID { get; set; }
        public int InOrOut { get; set; }
        /// <summary>
        /// Quantities and amounts are decimal, so a fractional value such as 2.5 units is kept
        /// exactly, without binary rounding.
        /// </summary>
        public decimal CompleteQTY { get; set; }
        public decimal UnCompleteQTY { get; set; }
        public bool Draft { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public int CID { get; set; }
        public int GoodsBillID { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public int RedWord { get; set; }
        public int BillType { get; set; }
        public int ShowOrder { get; set; }
        public string TableName { get; set; }
        public int EID { get; set; }
        public decimal Rate { get; set; }
        public decimal NTaxPrice { get; set; }
    }
    /// <summary>
    /// 核销清单模型2
    /// </summary>
    public class CompleteTotalByBillEntity
    {
        /// <summary>
        /// 单据识别码
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据
        /// </summary>
        public int GoodsBillNumberID { get; set; }
        /// <summary>
        /// 单据
        /// </summary>
        public int MoneyBillNumberID { get; set; }
        /// <summary>
        /// 核销总金额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 核销单据ID
        /// </summary>
        public int ID { get; set; }
        public bool Draft { get; set; }
        public int EID { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// 订单总金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 订单总金额
        /// </summary>
        public decimal NUnCompletetotal { get; set; }
        /// <summary>
        /// 合同ID
        /// </summary>
        public int GoodsBillID { get; set; }
        /// <summary>
        /// 是否正负
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// Rate, DealBID and DealBName also exist on the header entity, so each bill-level row
        /// carries its own copy of them.
        /// </summary>
        public decimal Rate { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
    }
}
