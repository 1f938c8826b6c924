/*
 * Holds a loaded sale bill as two logic-free property bags: a header class with totals,
 * settlement, posting, audit and display-name fields, and a detail-line class with per-line
 * quantities, amounts, cost figures and links to source bills. The header inherits
 * SaleModules_IndexBaseModel and implements four user-define interfaces, and the line class
 * inherits SaleModules_DetailsBaseModel, so members come from there too. Header and lines are
 * joined only through the header's Details list. Nothing here computes, validates or syncs values,
 * so every total, state and name must be filled in by whoever builds the object.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.CommonModules;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    /// <summary>
    /// Every member is an auto-property, and only ImportType has an initializer. A new instance
    /// therefore reads 0, false, null or DateTime.MinValue everywhere else, including the MultAType
    /// and Details lists.
    /// </summary>
    public class SaleBill_LoadBillOutputEntity : SaleModules_IndexBaseModel,
        IBillUserDefineIndexAgreeOn, IBillUserDefineStringAgreeOn,
        IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// (销售单)发票金额合计
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 本位币发票金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// (销售单)完成金额合计
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 本位币完成金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// (销售单)发票金合计
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 本位币发票金
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 款项优惠
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 本位币款项优惠
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 本位币应收（应付）冲销合计
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 应收（应付）冲销合计
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 冲应收应付单据ID
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 应收（应付）冲销类型
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 优惠值
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 单据结算账户 (销售退货单)退款账户
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        ///  单价类型 
        /// </summary>
        public int Atid { get; set; }
        /// <summary>
        /// 数量总计
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 运费单号
        /// </summary>
        public string WayBillcode { get; set; }
        /// <summary>
        /// 货件号
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 打包方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// (销售单)多账户发票金额矩阵单张实体
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// FromBillNumberID and FromBillType are stored as separate ints, and no code here checks
        /// that they are set together.
        /// </summary>
        public int FromBillNumberID { get; set; }

        public int FromBillType { get; set; }

        public decimal DiscountMoney { get; set; }

        public decimal NDiscountMoney { get; set; }

        public decimal ServiceDiscountMoney { get; set; }

        public decimal NServiceDiscountMoney { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// Draft is a bool while ModifyAuditBill, IfAudit, Poster and WriteOff are ints. Any flag
        /// meanings beyond 0 and non-zero are defined by the code that sets them.
        /// </summary>
        public bool Draft { get; set; }

        public int ModifyAuditBill { get; set; }

        public bool CostSale { get; set; }

        public int CheckIndex { get; set; }

        public int CarrierUnitID { get; set; }

        /// <summary>
        /// The carrier's name is kept beside CarrierUnitID rather than looked up. Changing one
        /// without the other leaves the two out of step.
        /// </summary>
        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// 红因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 过账
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// The header's RedWord is independent of the RedWord on each detail line. Nothing here
        /// keeps them equal.
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// WriteOffDate, CheckTime and PostTime are non-nullable. A bill that was never written
        /// off, checked or posted shows DateTime.MinValue, not null.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// InvoiceMoney and NInvoiceMoney are nullable on the header, so null can mean "not
        /// provided". The detail-line properties of the same names are plain decimals and read 0
        /// instead.
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        public decimal? NInvoiceMoney { get; set; }

        public string DeliveryAddress { get; set; }

        public bool IsLend { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// AlertDay is nullable while Period is not. An unset Period reads 0, and an unset AlertDay
        /// reads null.
        /// </summary>
        public int? AlertDay { get; set; }

        public int Period { get; set; }

        /// <summary>
        /// 调出仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// The display names FullName, ArapacidName, PosterName and AuditorName are stored copies,
        /// filled alongside their IDs by the loader.
        /// </summary>
        public string FullName { get; set; }

        public string ArapacidName { get; set; }

        public string PosterName { get; set; }

        public string AuditorName { get; set; }

        /// <summary>
        /// 是否已经生成调价记录 (修改单据时判断)
        /// </summary>
        public int PrePriceNum { get; set; }

        #region 对账对象及实体类型属性
        /// <summary>
        /// The receivable and payable totals and ArapBalance are stored independently. ArapBalance
        /// is not derived from the other four in this class.
        /// </summary>
        public decimal ARTotal { get; set; }

        public decimal APTotal { get; set; }

        public decimal PreARTotal { get; set; }

        public decimal PreAPTotal { get; set; }

        public decimal ArapBalance { get; set; }

        public int SettleStyle { get; set; }

        /// <summary>
        /// 0 不计算 1 预占 2 扣减
        /// </summary>
        public int SettleState { get; set; }

        #endregion

        #region 修改审核单据专属

        /// <summary>
        /// This is null on a new instance, so code reading it outside the modify-audited-bill path
        /// must allow for null.
        /// </summary>
        public ModifyAuditBillIndexState BillIndexState { get; set; }

        /// <summary>
        /// The line items of the bill. The list is null until assigned, so iterating it on a
        /// freshly built header throws.
        /// </summary>
        public List<SaleBillOutputDetailEntity> Details { get; set; }

        #region 用于反写已导入的委托单
        /// <summary>
        /// These four totals have the same shape as ARTotal, APTotal, PreARTotal and PreAPTotal
        /// above and are held separately from them, so setting one group leaves the other
        /// untouched.
        /// </summary>
        public decimal BARTotal { get; set; }
        public decimal BAPTotal { get; set; }
        public decimal BPreARTotal { get; set; }
        public decimal BPreAPtotal { get; set; }

        #endregion
        #endregion

        /// <summary>
        /// Defaults to -999 instead of 0, so an instance nobody set is distinguishable from one
        /// explicitly given 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

    }

    /// <summary>
    /// A single line of a sale bill as carried in SaleBill_LoadBillOutputEntity.Details. Like the
    /// header, it only stores values.
    /// </summary>
    public class SaleBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        /// <summary>
        ///发票金额合计
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// These are non-nullable decimals here, unlike the header's nullable InvoiceMoney pair, so
        /// a missing value reads 0.
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 完成数量
        /// </summary>
        public decimal CompleteQty { get; set; }

        /// <summary>
        /// 完成金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 完成金额本位币
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        ///  对于输入成本商品录入的输入成本单价  是否手动输入成本册数
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 对于输入成本商品录入的输入成本单价(输入成本单价)
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 商品移动加权成本单价 商品销售成本单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 商品成本金额
        /// 独立核算成本：若为单独核算成本的商品,需赋值需销售数量*商品单独核算成本单价
        /// 输入成本：若为输入成本的商品,需赋值需销售数量*输入成本的成本单价
        /// 移动加权成本：若为移动加权成本的商品,需赋值需销售数量*最近一张移动加权入库单据的金额数量计算 出来的成本单价
        /// </summary>
        public decimal GoodsCostTotal { get; set; }


        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 是否有序列号(商品明细是否维护序列号商品)  对应标识数据库三个字符的是 Y  N P
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否从订货单转换（来源于订货单的序列号）
        /// </summary>
        public string HasSerial { get; set; }


        /// <summary>
        /// 必须要有订货单的单据Id
        /// </summary>
        public int OrderBillID { get; set; }

        /// <summary>
        /// 必须要有订货单的单据BillNumberId
        /// </summary>
        public int OrderBillNumberID { get; set; }

        /// <summary>
        /// 必须要有订货单的单据BillType
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 组套编号
        /// </summary>
        public string TeamNo { get; set; }

        #region 促销优惠
        /// <summary>
        /// PromotionIDs holds all promotion ids in one string, and IfPromotion is a separate flag.
        /// This class does not check that the two agree.
        /// </summary>
        public string PromotionIDs { get; set; }

        public bool IfPromotion { get; set; }
        #endregion

        /// <summary>
        /// 特殊价格成因
        /// </summary>
        public string PriceStyle { get; set; }

        public int LendBillNumberId { get; set; }

        public int LendBillId { get; set; }

        /// <summary>
        /// OutFacotryDate, ProduceDate and ValidDate are all strings, so no date parsing or
        /// validation happens on this object.
        /// </summary>
        public string OutFacotryDate { get; set; }

        public int EID { get; set; }

        public string EUserCode { get; set; }

        public string EFullName { get; set; }

        public decimal BackQty { get; set; }

        /// <summary>
        /// A line-level copy of RedWord, independent of the header's RedWord.
        /// </summary>
        public int RedWord { get; set; }

        #region 修改审核
        /// <summary>
        /// This is null on a new instance, like the header's BillIndexState.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        public int PriceRuleID { get; set; }
        public int PriceDetailID { get; set; }
        /// <summary>
        /// NoCompleteQty is stored, not computed from the line quantity and CompleteQty, so it
        /// stays whatever the loader assigned.
        /// </summary>
        public decimal NoCompleteQty { get; set; }

        #endregion

    }
}
