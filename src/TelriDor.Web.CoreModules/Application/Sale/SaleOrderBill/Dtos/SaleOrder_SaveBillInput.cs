/*
 * Receives a sale order from the client for saving. SaleOrder_SaveBillInput carries the header,
 * multi-account types, payment and fee data, user-defined fields and a list of
 * SaleOrderBillInputDetail lines, and is marked to map onto SaleOrder_SaveBillEntity, with each
 * line marked to map onto SaleOrderBillDetailEntity. Checking runs at two levels: DataAnnotations
 * Required attributes on eight header members, plus three validator types attached through
 * ValidatorAttribute. The key ids are int?, so an unsent id is null and fails Required, while 0
 * passes. Several members start from non-default values (VipId -1, ImportType -999, empty fee
 * lists), so an omitted field does not arrive as null.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos
{
    /// <summary>
    /// 【销售订单】保存  输入
    /// </summary>
    [CreateMapTo(typeof(SaleOrder_SaveBillEntity))]
    [ValidatorAttribute(typeof(SaleOrderBillHeaderValidator))]
    [ValidatorAttribute(typeof(SaleOrderBillDetailValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    public class SaleOrder_SaveBillInput :BillEntityDto
    {
        #region 基本信息
        /// <summary>
        /// 单据编码
        /// </summary>
        public long BillNumberId { get; set; }
        public bool IfMulAccount { get; set; }
        public int? AID { get; set; }
        /// <summary>
        /// An attribute binds to the next declaration even across a blank line, so this Required
        /// applies to DealBID. On an int? it fails only for null: DealBID = null gives the error
        /// message, while DealBID = 0 passes.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]

        public int? DealBID { get; set; }
        /// <summary>
        /// Only the id is required. The paired name string may be null.
        /// </summary>
        public string DealBName { get; set; }
        [Required(ErrorMessage = "结算单位不能为空！")]

        public int? BID { get; set; }
        public string BFullName { get; set; }
        /// <summary>
        /// Same rule for the handler id: null fails, and any number, including 0 or negative,
        /// passes.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]

        public int? EID { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// Required on the warehouse id; KFullName beside it is not checked.
        /// </summary>
        [Required(ErrorMessage = "出货仓库不能为空！")]

        public int? KID { get; set; }
        public string KFullName { get; set; }
        /// <summary>
        /// Required on the branch id SID, with the same null-only failure.
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]

        public int? SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// On a string, Required by default also rejects "" and whitespace: "" or "  " fails, "a"
        /// passes. The date format itself is not checked here.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]

        public string BillDate { get; set; }
        public string ReachDate { get; set; }
        /// <summary>
        /// This attribute does not read AutoBillCode, so a code must still be present even when
        /// automatic numbering is requested.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]

        public string BillCode { get; set; }
        /// <summary>
        /// Here BillType is the enum, while the detail's BillType is an int.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// These are non-nullable DateTime values, so an unset one holds default(DateTime) rather
        /// than null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// Totals are nullable on save, so null means "not sent" rather than 0.
        /// </summary>
        public decimal? TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public int CheckIndex { get; set; }
        public decimal? TotalQty { get; set; }
        public int? Period { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public decimal? Discount { get; set; }
        public decimal? Tax { get; set; }
        public string WayMode { get; set; }
        public string WayBillCode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int? CarrierUnitID { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// Required on the department id DID, with the same null-only rule.
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]

        public int? DID { get; set; }
        public string DFullName { get; set; }
        public bool CanAlert { get; set; }
        /// <summary>
        /// Alarm settings are nullable here but plain ints and a bool on the load output.
        /// </summary>
        public int? DelayType { get; set; }
        public int? DelayDay { get; set; }
        public string DelayDate { get; set; }
        //来源单据[0已接单，可以源为空]
        public long FromBillNumberID { get; set; }
        public decimal? Deposit { get; set; }
        public decimal? NDeposit { get; set; }
        public int? CID { get; set; }
        public string CFullName { get; set; }
        public decimal? Rate { get; set; }
        public int PrePriceNum { get; set; }
        /// <summary>
        /// Capital "I" here, against TotalinMoney on the load output.
        /// </summary>
        public decimal? TotalInMoney { get; set; }
        public decimal? NTotalInMoney { get; set; }
        public bool IsHaveAuditing { get; set; }
        public bool AutoBillCode {get;set;}
        public bool IsStop {get;set;}
        public bool IsGoodsBillRefer { get; set; }
        public bool IsMoneyBillRefer { get; set; }
        public bool IsDone { get; set; }

        #endregion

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
        /// Fee and preference amounts pair with N-prefixed base-currency copies, all nullable.
        /// </summary>
        public decimal? TotalFee { get; set; }
        public decimal? NTotalFee { get; set; }

        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        #endregion

        #region 明细信息
        /// <summary>
        /// No Required attribute guards this list, so DataAnnotations on this class accept a null
        /// or empty Details.
        /// </summary>
        public List<SaleOrderBillInputDetail> Details { get; set; }

        #endregion

        #region 自定义
        /// <summary>
        /// User-defined header and body use Dto types here, while the load output uses entity types
        /// for the same data.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// Marked IgnoreColumn as on the load output. The type is written with its full namespace.
        /// </summary>
        [IgnoreColumn]
        public List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        #endregion


        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// A single string rather than a list.
        /// </summary>
        public string FileIDList { get; set; }
        public string DzPrintGuid { get; set; }
        /// <summary>
        /// Discount, service discount and tax money are nullable and each has a base-currency copy.
        /// </summary>
        public decimal? DiscountMoney { get; set; }
        public decimal? NDiscountMoney { get; set; }
        public decimal? ServiceDiscountMoney { get; set; }
        public decimal? NServiceDiscountMoney { get; set; }
        public decimal? TaxMoney { get; set; }
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// The initializer makes an omitted VipId arrive as -1. It is null only when explicitly set
        /// to null.
        /// </summary>
        public int? VipId { get; set; }=-1;
        /// <summary>
        /// The Refer flags and Done flags are not matched one to one: allot and buy-order have
        /// both, while MRP, self-made task, subcontract task and buy bill have only Refer flags.
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        public bool IsAllotDone { get; set; }
        public bool IsBuyOrderDone { get; set; }
        public bool IsBuyOrderRefer { get; set; }
        public bool IsMRPRefer { get; set; }
        public bool IsSelfMadeTaskRefer { get; set; }
        public bool IsSubcontractTaskRefer { get; set; }
        public bool IsBuyBillRefer { get; set; }
        public int IsRequest { get; set; }

        /// <summary>
        /// These start as empty lists, so code reading them sees zero items rather than null when
        /// they are never assigned.
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; } = new List<FeeAccountEntity>();
        public List<FeeDetailEntity> FeeDetails { get; set; } = new List<FeeDetailEntity>();

        //增加标记，修改成功后，是否可以修改已审核单据
        public int ModifyAuditBill { get; set; } = 0;
        //增加标记：来自查看有效订单修改
        public int FromSearchOrder { get; set; } = 0;

        /// <summary>
        /// ImportType starts at -999, so 0 is a value a caller must set deliberately.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 非系统保存标记 (1: a bill generated from other bills; the entity's import checks read it)
        /// </summary>
        public int IsImport { get; set; }
    }


    #region Details

    /// <summary>
    /// 销售订单输入详细信息
    /// </summary>
    [CreateMapTo(typeof(SaleOrderBillDetailEntity))]
    public class SaleOrderBillInputDetail
    {
        #region 基本信息
        /// <summary>
        /// A plain int that is 0 unless the client sends it.
        /// </summary>
        public int __RowIndex { get; set; }

        public long BillNumberID { get; set; }
        /// <summary>
        /// An int here, unlike the header's BillType enum.
        /// </summary>
        public int BillType { get; set; }
        public string BillDate { get; set; }
        public int ID { get; set; }
        public int? PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? KID { get; set; }
        public string KFullName { get; set; }
        public int? SID { get; set; }
        public int? UID { get; set; }
        /// <summary>
        /// Qty is nullable per line. On load, the output detail reads its OldQty from the Qty
        /// member.
        /// </summary>
        public decimal? Qty { get; set; }
        public decimal AllotQty { get; set; }
        /// <summary>
        /// Price, Total and their N-prefixed base-currency copies are all nullable on input.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? NPrice { get; set; }
        public decimal? Total { get; set; }
        public decimal? NTotal { get; set; }
        public int? IfPromotion { get; set; }
        public decimal? Discount { get; set; }
        public decimal? DiscountPrice { get; set; }
        public decimal? NDiscountPrice { get; set; }
        public decimal? DiscountTotal { get; set; }
        public decimal? NDiscountTotal { get; set; }

        public decimal? Tax { get; set; }
        public decimal? TaxPrice { get; set; }
        public decimal? NTaxPrice { get; set; }
        public decimal? TaxTotal { get; set; }
        public decimal? NTaxTotal { get; set; }
        public decimal? TaxMoney { get; set; }
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// The M-prefixed members group a unit id, quantity, rate, message and prices. IsBaseUnitID
        /// is the only non-nullable member among them.
        /// </summary>
        public int? MUID { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal? MQty { get; set; }
        public decimal? MUnitRate { get; set; }
        public string MUnitMsg { get; set; }
        public decimal? MPrice { get; set; }
        public decimal? NMPrice { get; set; }

        public decimal? MDiscountPrice { get; set; }
        public decimal? NMDiscountPrice { get; set; }

        public decimal? MTaxPrice { get; set; }
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// The Float-prefixed members carry their own unit id, rate, message and quantity, separate
        /// from the M-prefixed set.
        /// </summary>
        public int? FloatUID { get; set; }
        public decimal? FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal? FloatQty { get; set; }
        public string ReachDate { get; set; }
        public decimal? ReachQty { get; set; }
        public decimal? ReachFloatQty { get; set; }
        public decimal? ReachDiscountTotal { get; set; }
        public decimal? ReachNDiscountTotal { get; set; }
        public decimal? ReachTaxTotal { get; set; }
        public decimal? ReachNTaxTotal { get; set; }
        public decimal? ReferQty { get; set; }
        public string Remarks { get; set; }
        public int? CargoID { get; set; }
        public string CargofullName { get; set; }
        /// <summary>
        /// These source-bill references are non-nullable, so an omitted reference arrives as 0 and
        /// the default enum value.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public BillType FromBillType { get; set; }
        public long RequestBillNumberID { get; set; }
        public int RequestBillID { get; set; }
        public long AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        public int? ItemID { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public int? GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public bool IsGift { get; set; }
        public bool IsService { get; set; }
        public string PriceSource { get; set; }
        public int ShowOrder { get; set; }
        public bool IsStop { get; set; }
        public bool IsGoodsBillRefer { get; set; }
        public bool IsDone { get; set; }
        public bool IsAllotDone { get; set; }
        public string StopReason { get; set; }
        /// <summary>
        /// PriceDetailID and PriceRuleID are non-nullable ints, so an omitted value arrives as 0.
        /// </summary>
        public int PriceDetailID { get; set; }
        public int PriceRuleID { get; set; }
        public decimal? ReferCostPrice { get; set; }
        public int? DelayType { get; set; }
        public int? DelayDay { get; set; }
        public string DelayDate { get; set; }
        /// <summary>
        /// bool? here, while the header and the load detail use a plain bool.
        /// </summary>
        public bool? CanAlert { get; set; }
        public decimal? BuyOrderReferQty { get; set; }
        public int BomType { get; set; }
        public int PBUsercodeID { get; set; }
        /// <summary>
        /// Line fee totals are non-nullable, unlike the header's decimal? TotalFee.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
        #endregion
    }
    #endregion

}
