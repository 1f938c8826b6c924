/*
 * Carries a payment bill into the domain layer as plain settable properties with no logic.
 * PaymentBillEntity is the header, and its lists hold several kinds of rows: account lines
 * (Details), settlement rows against goods-bill rows (GoodsDetails), settlement rows against whole
 * bills (BillDetails), extra accounts (MultAType) and user-defined fields. Most amounts come in
 * pairs such as TotalMoney and NTotalMoney, with Rate kept on the same object. Only a few
 * properties have initial values; the rest take C# defaults, so lists and strings start null.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    public class PaymentBillEntity
    {
        //索引
        public long BillNumberId { get; set; }
        /// <summary>
        /// The bill date is kept as text, while BillTime and the other timestamps are DateTime
        /// values.
        /// </summary>
        public string BillDate { get; set; }
        public DateTime? BillTime { get; set; }
        public string BillCode { get; set; }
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
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal Nfppreferencemoney { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }

        public bool Draft { get; set; }
        /// <summary>
        /// IfAudit is an enum here but a plain int in PaymentBillOutputEntity, so mapping between
        /// the two needs a conversion.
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
        public long FromBillNumberId { get; set; }
        public BillType FromBillType { get; set; }

        /// <summary>
        /// None of these lists are initialized, so each is null until it is assigned, and code that
        /// loops over them has to handle null.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        //明细
        public List<PaymentBillDetailEntity> Details { get; set; }
        public List<CompleteTotalByGoodsEntity> GoodsDetails { get; set; }
        public List<CompleteTotalByBillEntity> BillDetails { get; set; }
        //自定义
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        public string FileIDList { get; set; }
        /// <summary>
        /// IfSkipSave and IfSkipAudit both start false and stay false until a caller sets them to
        /// true.
        /// </summary>
        public bool IfSkipSave { get; set; } = false;
        /// <summary>
        /// DateTime.Now is evaluated, in local time, when each instance is constructed, not when
        /// the bill is saved.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public bool IsAllModify { get; set; }
        /// <summary>
        /// ImportType starts at -999 rather than 0, the same start value that
        /// PaymentBillOutputEntity uses.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// IsCheckBillCode starts true, so it stays on unless a caller clears it.
        /// </summary>
        public bool IsCheckBillCode { get; set; } = true;
        
        public int CheckIndex { get; set; }
        public int IsAssetInit { get; set; }
        public bool IfSkipAudit { get; set; } = false;

    }
    /// <summary>
    /// One account line of a payment bill, tied to its header by BillNumberID and optionally to an
    /// order by OrderBillId and OrderBillNumberID. Both order links start at -1 rather than 0.
    /// </summary>
    public class PaymentBillDetailEntity
    {
        //索引
        public int __RowIndex { get; set; }
        /// <summary>
        /// 订单索引id
        /// </summary>
        public int OrderBillId { get; set; } = -1;

        /// <summary>
        /// 订单索引billnumberid
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;
        //明细
        public long BillNumberID { get; set; }
        public int AID { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        
        public int VipID { get; set; }
        public int OrderBillType { get; set; }
        public decimal NTotal { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        //视图
        public bool IsIni { get; set; }
        public string FullName { get; set; }
    }
    /// <summary>
    /// Records the settlement of a money bill against one goods-bill row. GoodsBillNumberID and
    /// MoneyBillNumberID link the two bills, and the row carries settled and unsettled quantities
    /// and amounts. Here __RowIndex is nullable, unlike the plain int used in the other row types.
    /// </summary>
    public class CompleteTotalByGoodsEntity
    {
        public int? __RowIndex { get; set; }
        public int ID { get; set; }
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
        public int InOrOut { get; set; }
        /// <summary>
        /// CompleteQTY and UnCompleteQTY are decimals, so fractional quantities are kept.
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
    /// Records settlement against a whole goods bill. It has the same two bill links and the
    /// settled and unsettled amounts of the goods-level row, but no quantities, product or price.
    /// </summary>
    public class CompleteTotalByBillEntity
    {
        //索引
        public int __RowIndex { get; set; }
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
        public decimal CompleteTotal { get; set; }
        //明细
        public int ID { get; set; }
        public bool Draft { get; set; }
        public int EID { get; set; }
        public int CID { get; set; }

        public decimal NCompleteTotal { get; set; }
        public decimal NUnCompletetotal { get; set; }
        public int GoodsBillID { get; set; }
        public int RedWord { get; set; }
        public int BillType { get; set; }
        public int ShowOrder { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// The dealing party's id and name sit on each row as well as on the header.
        /// </summary>
        public int DealBID { get; set; }
        public string DealBName { get; set; }
    }
}
