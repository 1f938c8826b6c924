/*
 * Shapes a payment bill for reading back. The header extends BillBase_IndexModel and the account
 * lines extend BillBase_DetailsModel, while the two settlement row types stand alone. Next to the
 * ids they add display text such as SFullName, EFullName, UserCode and BillCode, and the goods row
 * adds Qty. Several fields differ in type from PaymentBillEntity: IfAudit is an int,
 * OrderBillNumberID is a long, and IsCheckAccount and ifyearbill are strings.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    public class PaymentBillOutputEntity : BillBase_IndexModel
    {
        public long FromBillNumberID { get; set; }
        public BillType FromBillType { get; set; }
        /// <summary>
        /// WithFile is an int here, while PaymentBillEntity carries attachments as the FileIDList
        /// string.
        /// </summary>
        public int WithFile { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int SID { get; set; }
        public int ATID { get; set; }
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
        public decimal Nfppreferencemoney { get; set; }
        public int Period { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// RedWord is declared on this header, although PaymentBillEntity's header has no such
        /// property.
        /// </summary>
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public string SFullName { get; set; }
        public string DealbName { get; set; }
        public string DFullName { get; set; }
        public string BFullName { get; set; }
        public string EFullName { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Names are kept beside their ids, for example ARAPACID with ArapacidName and Poster with
        /// PosterName, so a reader of this type gets both.
        /// </summary>
        public string ArapacidName { get; set; }
        public string AuditorName { get; set; }

        public int IsAssetInit { get; set; }
        /// <summary>
        /// ImportType starts at -999, matching PaymentBillEntity, so a value that is never set
        /// reads the same in both types.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public List<ATypeDetailEntity> MultAType { get; set; }  //其他收款方式
        /// <summary>
        /// The lists have no initializers and stay null until mapping fills them.
        /// </summary>
        public List<PaymentBillDetailOutputEntity> Details { get; set; }
        public List<CompleteTotalByBillOutputEntity> BillDetails { get; set; }
        public List<CompleteTotalByGoodsOutputEntity> GoodsDetails { get; set; }

    }
    /// <summary>
    /// One account line as returned. OrderBillNumberID is a long here, while the input detail uses
    /// an int, and both order links default to -1.
    /// </summary>
    public class PaymentBillDetailOutputEntity : BillBase_DetailsModel
    {
        /// <summary>
        /// 订单索引id
        /// </summary>
        public int OrderBillId { get; set; } = -1;

        /// <summary>
        /// 订单索引billnumberid
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;
        public int AID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int OrderBillType { get; set; }
        /// <summary>
        /// OrderBillCode carries the order's code alongside OrderBillType and the two order ids.
        /// </summary>
        public string OrderBillCode { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
    }
    /// <summary>
    /// Goods-level settlement row for output. Unlike CompleteTotalByGoodsEntity, it carries Qty,
    /// Billdate, BillCode and display names, and it has no __RowIndex, InOrOut or TableName.
    /// </summary>
    public class CompleteTotalByGoodsOutputEntity
    {

        public int ID { get; set; }
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
        public int GoodsBillID { get; set; }
        public bool Draft { get; set; }
        public string Billdate { get; set; }
        public string BillCode { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        /// <summary>
        /// FullName starts as string.Empty, the only string in this file with an initial value, so
        /// it reads as empty rather than null unless it is set to null.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        public string EFullName { get; set; }
        public decimal Qty { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// Unsettled quantity is a decimal, as CompleteQTY and the saved UnCompleteQTY are, so any
        /// fraction is kept when mapping.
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
    }
    /// <summary>
    /// Bill-level settlement row for output. It adds amounts that CompleteTotalByBillEntity lacks
    /// (NTotalMoney, NTotalInMoney, NChargeoffTotal, NInvoiceMoney and NPreferenceMoney), plus SID,
    /// VipID and BID.
    /// </summary>
    public class CompleteTotalByBillOutputEntity
    {
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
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
        public decimal NTotalInMoney { get; set; }
        public decimal NChargeoffTotal { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// IsCheckAccount and ifyearbill are strings here, while PaymentBillEntity holds
        /// IsCheckAccount and IfYearBill as bool, so mapping must convert between the two.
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
