/*
 * Carries a loaded sale order bill back to the caller as plain properties with no logic.
 * SaleOrder_LoadBillDto holds the header: warehouse, amounts, alarm settings, fee figures,
 * user-defined fields, and the flags showing whether other bills refer to this order or have
 * completed against it. Its Details list holds one SaleOrderBillOutputDetail per line, which
 * repeats many of those flags and quantities for that line. Members with an N prefix pair with an
 * unprefixed member as its base-currency copy, in the way the fee comments describe NTotalFee.
 */
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos
{
    /// <summary>
    /// The CreateMapFrom attribute names SaleOrder_LoadBillOutputEntity as the source of this
    /// header, so every value here arrives already computed. Further members are inherited from
    /// SaleModules_IndexBaseModel.
    /// </summary>
    [CreateMapFrom(typeof(SaleOrder_LoadBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleOrder_LoadBillDto : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// This is a bool here, but the save input declares an int of the same name that defaults
        /// to 0, so passing it back means converting between the two types.
        /// </summary>
        public bool ModifyAuditBill { get; set; }
        /// <summary>
        /// The ids here are non-nullable ints, so a missing warehouse reads as 0. In the save input
        /// the same id is int?, and null fails its Required check.
        /// </summary>
        public int KID { get; set; }
        public string KFullName { get; set; }
        /// <summary>
        /// Dates are kept as strings and are never parsed in this class, so their format is
        /// whatever the source supplies.
        /// </summary>
        public string ReachDate { get; set; }
        
        /// <summary>
        /// Header totals are non-nullable decimals, so an absent amount reads as 0. The save input
        /// declares them as decimal?.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal TotalQty { get; set; }
        public int Period { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public string BillStatus { get; set; }
        public string WayMode { get; set; }
        public string WayBillCode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        public string CarrierunitFullname { get; set; }
        public int IfAudit { get; set; }
        public int WithFile { get; set; }
        /// <summary>
        /// 报警
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 报警方式
        /// </summary>
        public int DelayType { get; set; }
        /// <summary>
        /// 报警天数
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 报警日期
        /// </summary>
        public string DelayDate { get; set; }
        //来源单据[0已接单，可以源为空]
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// Deposit and NDeposit follow the same pairing of a plain value with its base-currency
        /// copy.
        /// </summary>
        public decimal Deposit { get; set; }
        public decimal NDeposit { get; set; }
        public int PrePriceNum { get; set; }
        /// <summary>
        /// The lowercase "in" differs from TotalInMoney in the save input. C# member names are
        /// case-sensitive, so code copying between the two classes must spell each name exactly.
        /// </summary>
        public decimal TotalinMoney { get; set; }
        public decimal NTotalinMoney { get; set; }
        public int CheckIndex { get; set; }

        /// <summary>
        /// These header flags are separate values from the IsStop, IsGoodsBillRefer and IsDone
        /// members that each detail line carries, and one set is not derived from the other here.
        /// </summary>
        public bool IsStop { get; set; }

        public bool IsGoodsBillRefer { get; set; }
        public bool IsMoneyBillRefer { get; set; }
        public bool IsDone { get; set; }


        #region 多账套
        /// <summary>
        /// 账套类型Tpye
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        #endregion

        #region 收付款
        /// <summary>
        /// 收款类型
        /// </summary>
        public FeePayType FeePayType { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal? TotalFee { get; set; }
        /// <summary>
        /// 本位币总费用
        /// </summary>
        public decimal? NTotalFee { get; set; }

        /// <summary>
        /// 抵扣折让金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// 本位币抵扣折让金额
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
        #endregion

        #region 明细信息
        /// <summary>
        /// 明细集合
        /// </summary>
        public List<SaleOrderBillOutputDetail> Details { get; set; }
        #endregion

        #region 自定义
        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 自定义结算信息
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        #endregion

        #region 只读字段
        /// <summary>
        /// 已收货金额
        /// </summary>
        [IgnoreColumn]
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// 收货计划
        /// </summary>
        [IgnoreColumn]
        public List<FeeDetailEntity> FeeDetails { get; set; }

        /// <summary>
        /// 应付金额
        /// </summary>
        public decimal? APTotal { get; set; }
        /// <summary>
        /// 预收冲销总额
        /// </summary>
        public decimal? PreARTotal { get; set; }
        /// <summary>
        /// 已冲销的应收
        /// </summary>
        public decimal? ARTotal { get; set; }
        /// <summary>
        /// 预付冲销总额
        /// </summary>
        public decimal? PreAPTotal { get; set; }
        /// <summary>
        /// 费用未收付
        /// </summary>
        public decimal? ArapBalance { get; set; }

        /// <summary>
        /// 是否参照 调拨单
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// 是否完结 调拨单
        /// </summary>
        public bool IsAllotDone { get; set; }
        /// <summary>
        /// 是否参照 采购订单
        /// </summary>
        public bool IsBuyOrderRefer { get; set; }
        /// <summary>
        /// 是否完结 采购订单
        /// </summary>
        public bool IsBuyOrderDone { get; set; }
        /// <summary>
        /// 表体列表控制按钮类型
        /// </summary>
        public int GridType { get; set; }
        /// <summary>
        /// 是否参照自制任务单
        /// </summary>
        public bool IsSelfMadeTaskRefer { get; set; }
        /// <summary>
        /// 是否完结自制任务单
        /// </summary>
        public bool IsSelfMadeDone { get; set; }
        /// <summary>
        /// 是否参照委外加工任务单
        /// </summary>
        public bool IsSubcontractTaskRefer { get; set; }
        /// <summary>
        /// 是否完结委外加工任务单
        /// </summary>
        public bool IsSubcontractDone { get; set; }
        /// <summary>
        /// 是否参照MRP计划
        /// </summary>
        public bool IsMRPRefer { get; set; }
        /// <summary>
        /// 是否参照采购申请单
        /// </summary>
        public bool IsBuyBillRefer { get; set; }
        /// <summary>
        /// 是否完结采购申请单
        /// </summary>
        public bool IsBuyDone { get; set; }
        #endregion
        /// <summary>
        /// 是否申请审批通过
        /// </summary>
        public int IsRequest { get; set; }
    }


    /// <summary>
    /// 销售订单输出明细信息
    /// </summary>
    [CreateMapFrom(typeof(SaleOrder_LoadBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleOrderBillOutputDetail : SaleModules_DetailsBaseDto
    {
        /// <summary>
        /// BillType is a plain int on a line, while FromBillType below uses the BillType enum, so
        /// comparing the two needs a cast.
        /// </summary>
        public int BillType { get; set; }
        public string BillDate { get; set; }
        /// <summary>
        /// 参照的来源单号 Ex：**
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// 报警
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 报警方式
        /// </summary>
        public int DelayType { get; set; }
        /// <summary>
        /// 报警天数
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 报警日期
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 停止报警
        /// </summary>
        public bool IsStopAlarm { get; set; }
        /// <summary>
        /// Each Float-prefixed quantity sits beside an unprefixed quantity of the same kind
        /// (BackQty, ReachQty), in the same pairing the save input's FloatQty uses.
        /// </summary>
        public decimal BackQty { get; set; }
        public decimal BackFloatQty { get; set; }

        /// <summary>
        /// The per-line reach figures are non-nullable here but decimal? in the save input detail,
        /// so a null sent on save and a 0 read on load cannot be told apart.
        /// </summary>
        public string ReachDate { get; set; }
        public decimal ReachQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        public decimal ReachDiscountTotal { get; set; }
        public decimal ReachNDiscountTotal { get; set; }
        public decimal ReachTaxTotal { get; set; }
        public decimal ReachNTaxTotal { get; set; }
        /// <summary>
        /// When nothing has been referenced or allotted for a line, these quantities read as 0.
        /// </summary>
        public decimal ReferQty { get; set; }
        public decimal AllotQty { get; set; }
        /// <summary>
        /// The source bill is identified by a long number id plus an int line id and a type. The
        /// widths match the save input detail, so the values copy across without narrowing.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public BillType FromBillType { get;set; }
        /// <summary>
        /// 关联单据类型 直销订单才有 描述
        /// 原来的销售时间控件的DisplayName = 销售数量，所以命名为
        /// /actice/SaleModules/SaleOrder/SaleOrderList.js 1173行
        /// </summary>
        public string relationBilltype { get; set; }
        /// <summary>
        /// 关联单据 直销订单才有 编码
        /// 原来的销售时间控件的DisplayName = 销售数量，所以命名为
        /// /actice/SaleModules/SaleOrder/SaleOrderList.js 1181行
        /// </summary>
        public string relationBillNumberId { get; set; }

        /// <summary>
        /// The request and ask references use the same long number id and int line id pattern as
        /// the source-bill reference.
        /// </summary>
        public long RequestBillNumberID { get; set; }
        public int RequestBillID { get; set; }
        public long AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        /// <summary>
        /// GoodsCostOrder is int here but int? in the save input detail.
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public bool IsGift { get; set; }
        public bool IsStop { get; set; }
        public string StopReason { get; set; }
        
        public bool IsGoodsBillRefer { get; set; }
        public bool IsDone { get; set; }
        public bool IsAllotDone { get; set; }

        /// <summary>
        /// This is nullable, so "no value" stays distinct from a virtual stock quantity of 0.
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// Each nullable quantity (BuyOrderReferQty, SelfMadeTaskQty, SubcontractTaskQty,
        /// BuyBillReferQty, BuyBillReachQty) sits beside its matching Refer and Done flags.
        /// </summary>
        public decimal? BuyOrderReferQty { get; set; }
        public int BomType { get; set; }
        public string BomStatus { get; set; }
        public bool IsSelfMadeTaskRefer { get; set; }
        public bool IsSelfMadeDone { get; set; }
        public decimal? SelfMadeTaskQty { get; set; }
        public bool IsSubcontractTaskRefer { get; set; }
        public bool IsSubcontractDone { get; set; }
        public decimal? SubcontractTaskQty { get; set; }
        public bool IsMRPRefer { get; set; }
        public bool IsBuyBillRefer { get; set; }
        public bool IsBuyDone { get; set; }
        public decimal? BuyBillReferQty { get; set; }
        public decimal? BuyBillReachQty { get; set; }
        /// <summary>
        /// IsRequest appears on both the header and each line, as an int in both places.
        /// </summary>
        public int IsRequest { get; set; }

        /// <summary>
        /// MapFrom redirects this member so that it is filled from the source's Qty, and it keeps
        /// the quantity as loaded.
        /// </summary>
        [MapFrom("Qty")]
        public decimal OldQty { get; set; }
        /// <summary>
        /// Fee totals are non-nullable per line but decimal? on the header, so a header value can
        /// be null while every line reads 0.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
    }
}
