namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// Values are explicit and are stored as reason ids. Never renumber them. Add new reasons only
    /// at the end.
    /// </summary>
    public enum AuditingReasonSet
    {
        /// <summary>
        /// 无条件需要审核
        /// </summary>
        None = 0,

        /// <summary>
        /// 整单需要审核
        /// </summary>
        AllAuditing = 1,

        /// <summary>
        /// 当往来单位信用度大于XX时
        /// </summary>
        CreditLimit = 2,

        /// <summary>
        /// 当往来单位应收益欠款大于XX时
        /// </summary>
        OverdueReceivables = 3,

        /// <summary>
        /// 当往来单位申请金额小于XX时
        /// </summary>
        BtypeMinApplyMoney = 4,

        /// <summary>
        /// 当往来单位申请金额大于XX时
        /// </summary>
        BtypeMaxApplyMoney = 5,

        /// <summary>
        /// 上级分店库存数量不足
        /// </summary>
        SuperiorStockLimit = 6,

        /// <summary>
        /// 当往来单位申请优惠价格大于XX时
        /// </summary>
        BillDiscountPrice = 7,

        /// <summary>
        /// 整单赠送的每一条商品都必须为指定赠品时
        /// </summary>
        BillIsGift = 8,

        /// <summary>
        /// 当单据包含优惠且单据中任意一条商品的优惠价格大于XX时
        /// </summary>
        BillDiscount = 9,

        /// <summary>
        /// 当单据数量合计大于XX时
        /// </summary>
        BillQtyCount = 10,

        /// <summary>
        /// 当单据所有的销售金额合计大于XX时
        /// </summary>
        BillSaleTotalCount = 11,

        /// <summary>
        /// 当单据所有的进货金额合计大于XX时
        /// </summary>
        BillBuyTotalCount = 12,

        /// <summary>
        /// 当单据所有的优惠金额合计大于XX时
        /// </summary>
        BillDisCountTotalCount = 13,

        /// <summary>
        /// 当单据所有的税金合计大于XX时
        /// </summary>
        BillTaxTotalCount = 14,

        /// <summary>
        /// 当单据所有的金额合计大于XX时
        /// </summary>
        BillTotalCount = 15,

        /// <summary>
        /// 当单据的优惠金额大于XX时
        /// </summary>
        BillPreferencemoney = 16,

        /// <summary>
        /// 当单据所有的应付款合计大于XX时
        /// </summary>
        BillPayTotalInMoney = 17,

        /// <summary>
        /// 当单据中任意商品的销售价格大于XX时
        /// </summary>
        BillPtypeSalePrice = 18,

        /// <summary>
        /// 当单据中任意商品的销售优惠价格大于XX时
        /// </summary>
        BillPtypeSaleDiscountPrice = 19,

        /// <summary>
        /// 当单据中任意商品的销售含税价格大于XX时
        /// </summary>
        BillPtypeSaleTaxPrice = 20,

        /// <summary>
        /// 当单据中任意商品的进货价格大于XX时
        /// </summary>
        BillPtypeBuyPrice = 21,

        /// <summary>
        /// 当单据中任意商品的进货优惠价格大于XX时
        /// </summary>
        BillPtypeBuyDiscountPrice = 22,

        /// <summary>
        /// 当单据中任意商品的进货含税价格大于XX时
        /// </summary>
        BillPtypeBuyTaxPrice = 23,

        /// <summary>
        /// 当单据中的收款合计大于XX时
        /// </summary>
        BillReceiptTotalInMoney = 24,

        /// <summary>
        /// 当单据中的商品的参考成本和参考金额中之一不相等时
        /// </summary>
        BillReferenceCostEquals = 25,

        /// <summary>
        /// 当单据中的所有分摊费用之和大于XX时
        /// </summary>
        SharedFeeTotalMoney = 26,

        /// <summary>
        /// 上级分店库存应不足时
        /// </summary>
        AllSuperiorStockLimit = 27,

        /// <summary>
        /// 小于XX时
        /// </summary>
        BillMinDisCountTotalCount = 28,

        /// <summary>
        /// 大于XX时
        /// </summary>
        BillMaxDisCountTotalCount = 29,

        /// <summary>
        /// 小于XX时
        /// </summary>
        BillMinTaxTotalCount = 30,

        /// <summary>
        /// 大于XX时
        /// </summary>
        BillMaxTaxTotalCount = 31,

        /// <summary>
        /// 当商品挑拣比超过XX%时
        /// </summary>
        GoodsExcessPicking = 32,

        ///// <summary>
        ///// 当进货单中的任意一条进货价比最近进货价大于XX%时
        ///// </summary>
        RecentlyBuyPriceDifferenceRate = 33,

        ///// <summary>
        ///// 当销售单中的任意一条销售价比最近销售价大于XX%时
        ///// </summary>
        RecentlySalePriceDifferenceRate = 34,

        ///// <summary>
        ///// 当生产预算单中的产品总数量超过XX时
        ///// </summary>
        ProductTotalQty = 35,

        ///// <summary>
        ///// 当生产预算单中的材料总数量超过XX时
        ///// </summary>
        MaterialTotalQty = 36,

        ///// <summary>
        ///// 当直接人工合计大于XX时
        ///// </summary>
        DirectLaborTotalMoney = 37,

        ///// <summary>
        ///// 当辅助生产合计大于XX时
        ///// </summary>
        AssistProductionTotalMoney = 38,

        ///// <summary>
        ///// 当制造费用合计大于XX时
        ///// </summary>
        ManufacturingCostsTotalMoney = 39,

        ///// <summary>
        ///// 当其他费用合计大于XX时
        ///// </summary>
        OtherFeesTotalMoney = 40,

        ///// <summary>
        ///// 当委外加工费合计大于XX时
        ///// </summary>
        ProcessingTotalMoney = 41,

        ///// <summary>
        ///// 当委外加工费合计大于XX时
        ///// </summary>
        ProcessingFeeTotalMoney = 42,

        ///// <summary>
        ///// 当其他费用合计大于XX时
        ///// </summary>
        OtherProcessingFeeTotalMoney = 43,

        /// <summary>
        /// 当单据中任意一条商品的回货数超过订单数XX%时
        /// </summary>
        ThanOrderQty = 44,

        /// <summary>
        /// 当单据中的任意一条商品的单价小于商品成本的XX%时
        /// </summary>
        SaleMinCostPrice = 45,

        /// <summary>
        /// 当工资单合计金额大于XX时
        /// </summary>
        SalarySum = 46,

        /// <summary>
        /// The values from 47 onward have no descriptions. Their meaning is fixed only by the
        /// number stored with each reason.
        /// </summary>
        BillPtypeSalePriceExceed = 47,
        BillPtypeSaleDiscountPriceExceed = 48,
        BillPtypeSaleTaxPriceExceed = 49,
        /// <summary>
        /// Values 50 to 58 come in groups of three: text, number and base selector. Head, Body and
        /// DownBody each have their own group.
        /// </summary>
        HeadTextDefine = 50,
        HeadNumberDefine = 51,
        HeadBasDefine = 52,
        BodyTextDefine = 53,
        BodyNumberDefine = 54,
        BodyBasDefine = 55,

        DownBodyTextDefine = 56,
        DownBodyNumberDefine = 57,
        DownBodyBasDefine = 58,

        /// <summary>
        /// NTotalFee is the last member, so a new reason should take 62.
        /// </summary>
        NtotalMoney = 59,
        NtotalInMoney = 60,
        NTotalFee = 61

    }

    /// <summary>
    /// 审核方式
    /// </summary>
    public enum AuditingModeType
    {
        /// <summary>
        /// 按步骤审核
        /// </summary>
        StepAuditingWay = 0,

        /// <summary>
        /// 不按步骤审核
        /// </summary>
        DisorderAuditingWay = 1
    
    }

}
