/*
 * Holds the parameters of the bill-selection popups as serializable auto-properties: a page fills
 * one of these classes from its request and reads the values back when it builds its query, and no
 * class holds logic beyond its properties. Most derive from SelectBillPageBaseParams;
 * SelectBuyOrSaleBillPageParam and SelectQueryBillPageParam derive from PageBaseParams, while
 * LoadOrderQueryParams, LoadOrderDetailQueryParams and SelectBillDetailParams have no base class.
 * Two constructors set OperatorId from SessionManager.EID when the object is created. The same
 * idea is typed differently from class to class (BillType as the enum or as int, ids as string,
 * int or int?), so values can't be copied between classes without conversion.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    #region 销售订单选择单据 PageParam
    /// <summary>
    /// Many members share names and types with LoadOrderQueryParams (for example BID, KID and
    /// DealBID are strings in both, Cid and SID ints), so values can be passed between the two by
    /// name.
    /// </summary>
    [Serializable]
    public class LoadOrderBillPageParam : SelectBillPageBaseParams
    {
        // 往来单位
        public int Cid { get; set; }
        public bool IsIni { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public string KID { get; set; }
        public string KFullName { get; set; }
        /// <summary>
        /// OrderBillType and BillType are both of the BillType enum but are set independently, and
        /// either may stay at the enum's default when the page leaves it unset.
        /// </summary>
        public BillType OrderBillType { get; set; }
        public string DealBID { get; set; }
        public string DealFullName { get; set; }
        public string BID { get; set; }
        public string ARID { get; set; }
        public string BFullName { get; set; }
        public int BillProperty { get; set; }
        public BillType BillType { get; set; }
        public string OrderState { get; set; }
        public int QtyIntroduce { get; set; }
        public string Remarks { get; set; }
    }

    /// <summary>
    /// Has no base class, so it carries only these members; StartDate, EndDate and ReachDate are
    /// plain strings, not DateTime, so their format is whatever the caller supplies.
    /// </summary>
    [Serializable]
    public class LoadOrderQueryParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ReachDate { get; set; }
        public int SID { get; set; }
        public string KID { get; set; }
        public string DealBID { get; set; }
        public string BillCode { get; set; }
        public int Cid { get; set; }
        public BillType OrderBillType { get; set; }
        public BillType BillType { get; set; }
        public string EID { get; set; }
        public string PID { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string OrderState { get; set; }
        public int IfAudit { get; set; }
        public bool IsIni { get; set; }
        public int BillProperty { get; set; }
        public string ARID { get; set; }
        /// <summary>
        /// False unless set, so a newly built instance leaves completed orders out of this flag's
        /// scope.
        /// </summary>
        public bool IsIncludeCompleted { get; set; }
        public string CheckEID { get; set; }
        public string BID { get; set; }
        public int QtyIntroduce { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// DiyConditon, spelt as it stands, has no initializer and is null unless assigned; several
        /// classes below repeat the same member name.
        /// </summary>
        public string DiyConditon { get; set; }
    }
    #endregion

    #region 销售订单选择明细 PageParam
    /// <summary>
    /// ReachDate, OrderState and Remarks start as empty strings, so they are never null on a new
    /// instance, whereas BillNumberId and PID start null.
    /// </summary>
    [Serializable]
    public class LoadOrderDetailQueryParams
    {
        public string BillNumberId { get; set; }
        public bool IsIncludeCompleted { get; set; }
        public BillType OrderBillType { get; set; }
        public BillType BillType { get; set; }
        public int QtyIntroduce { get; set; }
        public string ReachDate { get; set; } = "";
        public string PID { get; set; }
        public string OrderState { get; set; } = "";
        public string Remarks { get; set; } = "";
    }
    #endregion


    /// <summary>
    /// BillType is an int in this class, not the BillType enum, so an enum value must be cast when
    /// filling it.
    /// </summary>
    [Serializable]
    public  class SelectAdPriceAuditBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        /// <summary>
        /// The nullable ints keep a value that was never given (null) apart from an explicit 0.
        /// </summary>
        public int? Sid { get; set; }
        public int? KInid { get; set; }
        public int? KOutid { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// pids is string-typed, unlike the int? members above it.
        /// </summary>
        public string pids { get; set; }
        public string Eid { get; set; }
        public int IfRedword { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
    /// <summary>
    /// IsIni is an int while IfAudit is a string, so these two flags are set in different forms.
    /// </summary>
    [Serializable]
    public  class SelectAdPriceDraftBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int IsIni { get; set; }
        public int? Sid { get; set; }
        public string Did { get; set; }
        public string PIds { get; set; }
        public string Kid { get; set; }
        public string BillCode { get; set; }
        public string Eid { get; set; }
        public string IfAudit { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }

    /// <summary>
    /// SID is an int? while DID, EID, KInID and KOutID are strings, so the ids of this class are
    /// not typed alike.
    /// </summary>
    [Serializable]
    public  class SelectAllotApplyBillPageParam : SelectBillPageBaseParams
    {
        public BillType BillType { get; set; }
        public string BillCode { get; set; }
        public string ReachDate { get; set; }
        public string Maker { get; set; }
        public string PID { get; set; }
        public string OrderStatus { get; set; }
        public int? SID { get; set; }
        public string DID { get; set; }
        public string EID { get; set; }
        public string KInID { get; set; }
        public string KOutID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// Starts as the string "-1" rather than null, so a caller that never sets BillNumberID
        /// still passes that value along.
        /// </summary>
        public string BillNumberID { get; set; } = "-1";
        public string BillStatus { get; set; }
        public bool IsIncludeCompleted { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }

    /// <summary>
    /// Unlike the string ids of the draft classes above, the ids here are int?, so each can be left
    /// null when unset; Chargeofftype is a plain int that starts at 0.
    /// </summary>
    [Serializable]
    public  class SelectArApDraftBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int IsIni { get; set; }
        public int? Sid { get; set; }
        public int? DealBId { get; set; }
        public int? BId { get; set; }
        public int? Did { get; set; }
        public int? Kid { get; set; }
        public string BillCode { get; set; }
        public int? Eid { get; set; }
        public string IfAudit { get; set; }
        public int Chargeofftype { get; set; }
        public int? CId { get; set; }
        public string Maker { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
    /// <summary>
    /// Several ids come with a matching name string (SID with SFullName, EID with EFullName, KID
    /// with KFullName, CID with CFullName); each is set on its own, and nothing here keeps a pair
    /// consistent.
    /// </summary>
    [Serializable]//结算参数-往来
    public class SelectBalanceBillParam : SelectBillPageBaseParams
    {
        public int BalanceType { get; set; }
        public BillType BillType { get; set; }
        public string SearchBillType { get; set; }
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public string BillCode { get; set; }
        public int? EID { get; set; }
        public string EFullName { get; set; }
        public string KFullName { get; set; }
        public int? KID { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Remarks { get; set; }
        public int? BID { get; set; }
        public int? DealBID { get; set; }
        public string maker { get; set; }
        public string DealName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public int IsCheckAccount { get; set; }
        public int IsInvoiceDone { get; set; }
        /// <summary>
        /// A long rather than an int, starting at 0 when not set.
        /// </summary>
        public long BillnumberId { get; set; }
        public string PtypeFilter { get; set; }//结算时‘按商品结算’用到此变量，用来传给控件过滤用，如PCTypeId not in (-50,-51,-52)
        public int IfReBalance { get; set; }
        public long MoneyBillnumberid { get; set; }//废弃
        public string SettleName { get; set; }//结算往来的名字，区分客户、供应商
        /// <summary>
        /// 是否批量修改的时候支持积分方向,默认支持
        /// </summary>
        public int IsAllModify { get; set; }
        /// <summary>
        /// 是否显示商超结算订单，true显示，false不显示，商超弹出窗口可通过此参数控制
        /// </summary>
        public bool ShowOverBill { get; set; } = false;
        /// <summary>
        /// Null unless the page assigns it.
        /// </summary>
        public string DiyConditon { get; set; }
    }
    /// <summary>
    /// Has no base class; BillEntries starts null, so code reading it has to allow for a missing
    /// list as well as an empty one.
    /// </summary>
    [Serializable]
    public class SelectBillDetailParams
    {
        public List<BillEntry> BillEntries { get; set; }
        public string PFullName { get; set; }
        public int BalanceType { get; set; }
        public int IfReBalance { get; set; }
        public long MoneyBillnumberid { get; set; }

        /// <summary>
        /// Each entry pairs one long GoodsBillNumberId with an int BillType.
        /// </summary>
        public class BillEntry
        {
            public long GoodsBillNumberId { get; set; }
            public int BillType { get; set; }
        }
    }
    /// <summary>
    /// Derives from PageBaseParams rather than SelectBillPageBaseParams, and every id here is a
    /// non-nullable int, so an unset id reads as 0 and can't be told apart from an explicit 0.
    /// </summary>
    [Serializable]
    public  class SelectBuyOrSaleBillPageParam : PageBaseParams
    {
        public SelectBuyOrSaleBillPageParam()
        {
            // SessionManager.EID is read once, when the object is built; assigning OperatorId
            // afterwards overwrites it.
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int DealBID { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
        public string BillCode { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// Explicitly false, the same as the bool default.
        /// </summary>
        public bool IsShareBill { get; set; } = false;
        public int BillType { get; set; }
        public int Flag { get; set; }
    }
    /// <summary>
    /// Shares most members with SelectAdPriceAuditBillPageParam, but adds CId and IsIni and has no
    /// pids.
    /// </summary>
    [Serializable]
    public  class SelectCredenceAuditBillPageParam : SelectBillPageBaseParams
    {
        public int? CId { get; set; }
        public int IsIni { get; set; }
        public int BillType { get; set; }
        public int? Sid { get; set; }
        public int? KInid { get; set; }
        public int? KOutid { get; set; }
        public string BillCode { get; set; }
        public string Eid { get; set; }
        public int IfRedword { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Maker { get; set; }
        public string DID { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
    /// <summary>
    /// Mirrors SelectAdPriceDraftBillPageParam, with CId in place of PIds.
    /// </summary>
    [Serializable]
    public  class SelectCredenceDraftBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int? CId { get; set; }
        public int IsIni { get; set; }
        public int? Sid { get; set; }
        public string Did { get; set; }
        public string Kid { get; set; }
        public string BillCode { get; set; }
        public string Eid { get; set; }
        public string IfAudit { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }

    /// <summary>
    /// 费用单据--选单
    /// </summary>
    [Serializable]
    public  class SelectExpenseBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// The property initializers below run before this constructor body, so OperatorId is set
        /// from SessionManager.EID after the string defaults are already in place.
        /// </summary>
        public SelectExpenseBillPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
        public int BillType { get; set; }
        public int OperatorId { get; set; }
        //逗号分割的eid字符串
        public string EIDs { get; set; } = "";
        //逗号分割的经手人eid字符串
        public string Makers { get; set; } = "";
        //逗号分割的应收机构did字符串
        public string DIDs { get; set; } = "";
        //逗号分割的往来单位ID字符串
        public string DealBIDs { get; set; } = "";
        //逗号分割的业务单位ID字符串
        public string BIDs { get; set; } = "";
        // 1 则为查询收费单 2 则为查询付费单
        public int SID { get; set; } = 2;
        // 逗号分割的账户ID字符串
        public string AIDs { get; set; } = "";
        // 单据单号                     
        public string BillCode { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Remarks { get; set; } = "";
        /// <summary>
        /// Unlike the other filter strings in this class, which start empty, this one starts with a
        /// fixed value, so a caller that leaves it unset still passes that value along; assigning
        /// "" clears it.
        /// </summary>
        public string BillTypes { get; set; } = "5231";
        // 查询条件                     
        public string DiyConditon { get; set; } = "";
    }

    /// <summary>
    /// Derives from PageBaseParams; no member has an initializer, so firstSkipQuery starts false,
    /// IsUp and QueryBillType start at 0, and ExecSql starts null.
    /// </summary>
    [Serializable]
    public  class SelectQueryBillPageParam : PageBaseParams
    {
        public BillType BillType { get; set; }
        public long BillNumberID { get; set; }
        public bool firstSkipQuery { get; set; }
        public int IsUp { get; set; }
        public int QueryBillType { get; set; }
        public string ExecSql { get; set; }
    }

    /// <summary>
    /// Like SelectArApDraftBillPageParam, its ids are mostly int?, but DID stays a string.
    /// </summary>
    [Serializable]
    public class SelectArApAuditBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int? Sid { get; set; }
        public int? DealBId { get; set; }
        public int? KInid { get; set; }
        public int? KOutid { get; set; }
        public string BillCode { get; set; }
        public int? BId { get; set; }
        public int? Eid { get; set; }
        public int? Cid { get; set; }
        public int IfRedword { get; set; }
        public int Chargeofftype { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }

    [Serializable]
    public  class SelectStockAuditBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        /// <summary>
        /// PIDs, DealBId, KInid and KOutid are strings here, although SelectArApAuditBillPageParam
        /// types the same-named ids as int?.
        /// </summary>
        public string PIDs { get; set; }
        public int? Sid { get; set; }
        public string DealBId { get; set; }
        public string KInid { get; set; }
        public string KOutid { get; set; }
        public string BillCode { get; set; }
        public string Eid { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int IfRedword { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
        /// <summary>
        /// Starts true here, while ShowRedWord in SelectAuditBillPageParam has no initializer and
        /// starts false, so the two classes differ when the caller leaves it unset.
        /// </summary>
        public bool ShowRedWord { get; set; } = true;
    }
    [Serializable]
    public  class SelectAuditBillPageParam : SelectBillPageBaseParams
    {
        public bool ShowRedWord { get; set; }
        public int BillType { get; set; }
        public int? Sid { get; set; }
        public int? Cid { get; set; }
        public string DealBid { get; set; }
        public string Kid { get; set; }
        public string BillCode { get; set; }
        public string Eid { get; set; }
        public int IfRedword { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string InAid { get; set; }
        public string OutAid { get; set; }
        public string Maker { get; set; }
        public string PIDS { get; set; }
        public string DID { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
}
