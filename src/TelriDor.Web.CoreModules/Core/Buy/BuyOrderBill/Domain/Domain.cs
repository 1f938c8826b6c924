using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.UserDefine;
using System.Web;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    /// <summary>
    /// 采购订单网页表单
    /// </summary>
    public class BuyOrderBillEntity
    {

        /// <summary>
        /// Identifier of the whole order. It is a long, while the filter rows and detail rows pair
        /// each long bill number with a separate int bill ID.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// When true, the header's accounting-item breakdown is carried in MultAType instead of
        /// only the single AID.
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 核算项目类别
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 采购员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 采购类型
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 交货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string Billcode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后更改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Counterpart of TotalMoney. The same N-prefixed pairing runs through this type, and
        /// Deposit/NDeposit is the pair documented as the base-currency form. Any N field therefore
        /// follows its plain twin whenever Rate or CID changes.
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 期数
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 单据状态0已审 1未审
        /// </summary>
        public int BillStatus { get; set; }
        /// <summary>
        /// 承运方式
        /// </summary>
        public string WayMode { get; set; }
        /// <summary>
        /// 运单编码 
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 承运商
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 是否已审核0已审 1未审
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }


        /// <summary>
        /// 是否延迟提醒
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 延期单位,(1.仅延迟提醒 2.执行物流监控)
        /// </summary>
        public string DelayType { get; set; }
        /// <summary>
        /// 延迟天数
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 警告日期
        /// </summary>
        public DateTime DelayDate { get; set; }
        /// <summary>
        /// 来源单据单号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public BillType FromBillType { get; set; }


        /// <summary>
        /// 定金
        /// </summary>
        public decimal Deposit { get; set; }
        /// <summary>
        /// 定金本位币
        /// </summary>
        public decimal NDeposit { get; set; }
        /// <summary>
        /// 币别
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 交易对象
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 货款
        /// </summary>
        public decimal TotalinMoney { get; set; }
        /// <summary>
        /// 货币
        /// </summary>
        public decimal NTotalinMoney { get; set; } 
        /// <summary>
        /// 表体实体
        /// </summary>
        public List<BuyOrderBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 时间戳索引
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 货品单参照
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 货款单参照
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 已办结
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 质检已办结
        /// </summary>
        public int IsPQDone { get; set; }
        /// <summary>
        /// 质检单参照
        /// </summary>
        public int IsPQBillRefer { get; set; }
        /// <summary>
        /// 导入标识
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 新增多核算项类型表头实体
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 传入的表头自定义数据
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 传入的表头自定义数据
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 文件上传索引
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 是否生成单据
        /// </summary>
        public bool GenerateBill { get; set; }
        /// <summary>
        /// 导入类型
        /// </summary>
        public int IsImport { get; set; } = 0;

        /// <summary>
        /// From here down, each amount comes as a plain value plus an N-prefixed twin, the same
        /// pairing as TotalMoney/NTotalMoney.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        public decimal NDiscountMoney { get; set; }
        public decimal ServiceDiscountMoney { get; set; }
        public decimal NServiceDiscountMoney { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// Differs from TotalinMoney above only in letter case. C# treats them as two separate
        /// properties, so every read, write and mapping must use the exact spelling it means.
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// Likewise differs from NTotalinMoney only in case and is stored apart from it.
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// Not nullable here, so an unset value reads as 0. On the output entity the same field is
        /// decimal? and can be null.
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
    }

    /// <summary>
    /// 采购订单输出表头
    /// </summary>
    [Serializable]
    public class BuyOrderBillOutputEntity : BuyModules_DetailsBaseModel, IObjectClone
    {
        /// <summary>
        /// 是否修改已审单据
        /// </summary>
        public bool ModifyAuditBill { get; set; }
        /// <summary>
        /// Same meaning as on the input form. It is copied through so the page knows whether
        /// MultAType applies.
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 核算项目类别
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// Display name that sits beside its ID. The input form has no such field, so names exist
        /// only on the output side.
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 附件
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public int BID { get; set; }
        public string BFullName { get; set; }
        /// <summary>
        /// 采购员
        /// </summary>
        public int EID { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// 采购类型
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 交货日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后更改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 期数
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public string BillStatus { get; set; }
        /// <summary>
        /// 承运方式
        /// </summary>
        public string WayMode { get; set; }
        /// <summary>
        /// 运单编码
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 承运商
        /// </summary>
        public int CarrierUnitID { get; set; }
        public string CarrierunitFullname { get; set; }
        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        public string DFullName { get; set; }
        /// <summary>
        /// 是否延迟提醒
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// An int here but a string on the input form. Any mapping between the two types has to
        /// convert the value rather than copy it.
        /// </summary>
        public int DelayType { get; set; }
        /// <summary>
        /// 延迟天数
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 警告日期
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 来源单据单号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 定金
        /// </summary>
        public decimal Deposit { get; set; }
        /// <summary>
        /// 定金本位币
        /// </summary>
        public decimal NDeposit { get; set; }
        /// <summary>
        /// 币别
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// Carried through unchanged from the input form's PrePriceNum.
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 交易对象
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// Display name for DealBID. Like the other FullName fields, it is filled only when shown
        /// and never posted back.
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 货款
        /// </summary>
        public decimal TotalinMoney { get; set; }
        /// <summary>
        /// Counterpart of TotalinMoney, following the same N-prefixed pairing.
        /// </summary>
        public decimal NTotalinMoney { get; set; }
        /// <summary>
        /// 时间戳索引
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 货品单参照
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 货款单参照
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 已办结
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// Filled for the same purpose as on the input form. It is read only when IfMulAccount is
        /// true.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 表体实体
        /// </summary>
        public List<BuyOrderBillOutputDetailEntity> Details { get; set; }
        /// <summary>
        /// 是否为配套单据参照
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// Paired with IsAllotBillRefer. Together they track whether this order has been referenced
        /// and finished by an allotment bill.
        /// </summary>
        public bool IsAllotDone { get; set; }
        /// <summary>
        /// Nullable here, unlike on the input form, so null can mean no value was read. Readers
        /// must handle null before doing arithmetic.
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// Stays an int, as on the input form, rather than the bool used by IsDone.
        /// </summary>
        public int IsPQDone { get; set; }
        /// <summary>
        /// An int, unlike the bool flags IsGoodsBillRefer and IsMoneyBillRefer.
        /// </summary>
        public int IsPQBillRefer { get; set; }
        /// <summary>
        /// 导入标识
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// Defaults to an empty string rather than null, so callers can test or concatenate it
        /// without a null check.
        /// </summary>
        public string GenBillGoupBy { get; set; } = "";
    }

    /// <summary>
    /// 采购订单输出表体
    /// </summary>
    [Serializable]
    public class BuyOrderBillOutputDetailEntity : BuyModules_DetailsBaseModel
    {
        /// <summary>
        /// Repeats header data on each line. Here it is an int, while FromBillType below stays the
        /// BillType enum.
        /// </summary>
        public int BillType { get; set; }
        public string BillDate { get; set; }
        public int SID { get; set; }
        public bool CanAlert { get; set; }
        public int DelayType { get; set; }
        public int DelayDay { get; set; }
        /// <summary>
        /// A string on the output side, where the input form uses a DateTime. The text format is
        /// whatever the filler writes.
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// Set per line, separate from the header-level CanAlert.
        /// </summary>
        public bool IsStopAlarm { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }
        /// <summary>
        /// The quantity in the auxiliary unit. Each Qty field in this type has a Float twin in that
        /// unit.
        /// </summary>
        public decimal BackFloatQty { get; set; }
        /// <summary>
        /// 交货日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// The quantity already delivered against this line. With BackQty and ReferQty it describes
        /// the line's progress.
        /// </summary>
        public decimal ReachQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// Delivered amounts, in the same plain/N pairing as the header totals.
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }
        public decimal ReachNDiscountTotal { get; set; }
        public decimal ReachTaxTotal { get; set; }
        public decimal ReachNTaxTotal { get; set; }
        public decimal ReferQty { get; set; }
        /// <summary>
        /// Source bill reference. Each link (From, Request, Ask) pairs a long bill number with an
        /// int line ID, and both are needed to find the source line.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public BillType FromBillType { get; set; }
        public string FromBillCode { get; set; }
        /// <summary>
        /// Held as strings, unlike the numeric From/Request/Ask references above.
        /// </summary>
        public string relationBilltype { get; set; }
        public string relationBillNumberId { get; set; }
        /// <summary>
        /// Link to the purchase request line. It uses the same long-number and int-ID pairing.
        /// </summary>
        public long RequestBillNumberID { get; set; }
        public int RequestBillID { get; set; }
        /// <summary>
        /// Link to the inquiry line, using the same pairing.
        /// </summary>
        public long AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        /// <summary>
        /// Cost price value with an ordering number beside it. The two are stored together.
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// Text that goes with IsStop on this line.
        /// </summary>
        public string StopReason { get; set; }
        public bool IsGoodsBillRefer { get; set; }
        public bool IsDone { get; set; }
        /// <summary>
        /// Identifies which price rule and which rule detail produced the price.
        /// </summary>
        public int PriceRuleID { get; set; }
        public int PriceDetailID { get; set; }
        public bool IsAllotBillRefer { get; set; }
        public bool IsAllotDone { get; set; }
        /// <summary>
        /// Quality-check settings for this line. Each inspected quantity below comes with a Float
        /// twin in the auxiliary unit.
        /// </summary>
        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
        public decimal PQReachQty { get; set; }
        public decimal PQReachFloatQty { get; set; }
        /// <summary>
        /// Separate from the PQ figures: these hold the QC-side delivered amounts.
        /// </summary>
        public decimal QCReachQty { get; set; }
        public decimal QCReachFloatQty { get; set; }
        public decimal PQQualifiedQty { get; set; }
        public decimal PQQualifiedFloatQty { get; set; }
        /// <summary>
        /// Concession quantities, which sit between the qualified and rejected counts.
        /// </summary>
        public decimal PQConcessionQty { get; set; }
        public decimal PQConcessionFloatQty { get; set; }
        public decimal PQRejectQty { get; set; }
        public decimal PQRejectFloatQty { get; set; }
        /// <summary>
        /// Marks that this line has been referenced by a quality-check bill.
        /// </summary>
        public bool IsPqRefer { get; set; }
        /// <summary>
        /// Flags that this line is tied to material planning.
        /// </summary>
        public bool IsMrp { get; set; }
    }
}
