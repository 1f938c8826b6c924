/*
 * Defines the read-side shapes of the bill, a header and its detail rows, built on the base index
 * and detail models, with no behaviour. Their fields largely mirror PreSettleBillEntity and
 * PreSettleBillDetailEntity. A field added on the input side has no place here until a matching
 * one is added.
 */
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
/// <summary>
    /// 预收单表头
    /// </summary>
    public class PreSettleBillOutputEntity : BillBase_IndexModel{
        public int BID{ get; set; }
        public string BFullName { get; set; }
        public int EID{ get; set; }
        public string EFullName { get; set; }
        public int DID{ get; set; }
        public string DFullName { get; set; }
        public int DealBID{ get; set; }
        public string DealBName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime{ get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int ChargeOffBID{ get; set; }
        public int ChargeOffType{ get; set; }
        public decimal ChargeOffTotal{ get; set; }
        public decimal NChargeOffTotal{ get; set; }
        public decimal CompleteTotal{ get; set; }
        public decimal NCompleteTotal{ get; set; }
        public int Period{ get; set; }
        public string RedReason { get; set; }
        public bool Draft{ get; set; }
        /// <summary>
        /// A plain int, unlike the IfAuditStatus enum on PreSettleBillEntity, so copying a value
        /// between the two needs an explicit cast.
        /// </summary>
        public int IfAudit { get; set; }
        public int RedWord{ get; set; }
        public bool IfYearBill{ get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ImportType { get; set; }
        public int ATID { get; set; }
        public int ARAPACID{ get; set; }
        public int WriteOff{ get; set; }
        public DateTime WriteOffDate{ get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public DateTime BillTime { get; set; }
        public List<PreSettleBillDetailOutputEntity> Details { get; set; }
    }
/// <summary>
    /// 预收单单据明细
    /// </summary>
    public class PreSettleBillDetailOutputEntity:BillBase_DetailsModel {
        public BillType BillType { get; set; }
        public string Remarks { get; set; }
        public int AID{ get; set; }
        public string AFullName{ get; set; }
        /// <summary>
        /// FullName and UserCode are Pascal-cased here, while PreSettleBillDetailEntity spells them
        /// fullname and usercode. Any copy that matches property names case-sensitively will not
        /// pair them.
        /// </summary>
        public string FullName{ get; set; }
        public string UserCode { get; set; }
        public decimal Total{ get; set; }
        public int TeamNo{ get; set; }
        public int SID{ get; set; }
        public int VipID{ get; set; }
        /// <summary>
        /// Defaults to -1 like OrderBillNumberID, matching the defaults on the input detail row.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public int OrderBillType { get; set; }
        public int OrderBillNumberID { get; set; } = -1;
        public decimal NTotal{ get; set; }
        public bool Draft{ get; set; }
        public int RedWord{ get; set; }
        /// <summary>
        /// Has no counterpart on PreSettleBillDetailEntity, which carries only the order's id, type
        /// and number id.
        /// </summary>
        public string OrderBillCode { get; set; }
    }
}
