/*
 * Defines the read model returned for a payment bill. It holds a header derived from
 * BillBase_IndexModel, detail lines derived from BillBase_DetailsModel, and two lists of clearing
 * rows. Display text such as SFullName, EFullName and UserCode sits beside the numeric IDs.
 * Several fields differ in type from the input model, so mapping between the two is not a plain
 * property copy.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Arap;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    public class PaymentBillOutputEntity : BillBase_IndexModel
    {
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int SID { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int Period { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// An int here against IfAuditStatus in the input model, so a cast is needed in either
        /// direction.
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// RedWord appears on this header but has no counterpart on the input header entity.
        /// </summary>
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public string SFullName { get; set; }
        public string DealbName { get; set; }
        public string DFullName { get; set; }
        public string BFullName { get; set; }
        public string EFullName { get; set; }
        public string FullName { get; set; }
        public string ArapacidName { get; set; }
        public string AuditorName { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// The lists start null, so a header whose details were never assigned has Details null,
        /// not an empty list.
        /// </summary>
        public List<PaymentBillDetailOutputEntity> Details { get; set; }
        /// <summary>
        /// 核销清单
        /// </summary>
        public List<CompleteTotalByBillOutputEntity> BillDetails { get; set; }
        /// <summary>
        /// 引用新单据
        /// </summary>
        public List<CompleteTotalByGoodsOutputEntity> GoodsDetails { get; set; }

        // -999 该单据无需导入信息，0：导入外部单据
        public int ImportType { get; set; } = -999;
    }

    public class PaymentBillDetailOutputEntity : BillBase_DetailsModel
    {
        public int AID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int OrderBillType { get; set; }
        public string OrderBillCode { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// Both order links default to -1, as on the input detail entity, so a line whose links are
        /// never set keeps -1.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public int OrderBillNumberID { get; set; } = -1;
    }

    public class CompleteTotalByGoodsOutputEntity
    {
        public int ID { get; set; }
        public int GoodsBillNumberID { get; set; }
        public int MoneyBillNumberID { get; set; }
        public int GoodsBillID { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Billdate is a string, as BillDate is on the input header, so no DateTime parsing happens
        /// in these types.
        /// </summary>
        public string Billdate { get; set; }
        public string BillCode { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string EFullName { get; set; }
        public decimal Qty { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// A decimal here, as CompleteQTY and the input's UnCompleteQTY are. Fractional
        /// quantities survive assignment into this field.
        /// </summary>
        public decimal UnCompleteQty { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public int RedWord { get; set; }
        public int BillType { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public decimal Rate { get; set; }
        public int EID { get; set; }
        public string EUserCode { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// Initialised to string.Empty, so FullName reads as empty rather than null when never set.
        /// It is the only string property in this file with a non-null default.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
    }

    public class CompleteTotalByBillOutputEntity
    {
        public int GoodsBillNumberID { get; set; }
        public int MoneyBillNumberID { get; set; }
        public int ID { get; set; }
        public string Billdate { get; set; }
        public bool Draft { get; set; }
        public string BillCode { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int EID { get; set; }
        public string EUserCode { get; set; }
        public string EFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// NTotalMoney, NTotalInMoney, NChargeoffTotal and NPreferenceMoney have no field in
        /// CompleteTotalByBillEntity, so they exist only on the output side.
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        public decimal NChargeoffTotal { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// IsCheckAccount and ifyearbill are strings here, while the input header holds
        /// IsCheckAccount and IfYearBill as bool, so mapping must convert between text and bool.
        /// </summary>
        public string IsCheckAccount { get; set; }
        public int GoodsBillID { get; set; }
        public int RedWord { get; set; }
        public string ifyearbill { get; set; }
        public int BillType { get; set; }
        public string DealbName { get; set; }
        public string Comment { get; set; }
        public int ShowOrder { get; set; }
        public decimal Rate { get; set; }
        public int VipID { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
    }
}
