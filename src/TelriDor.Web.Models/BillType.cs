using Galbenia.Web.Ajax;

namespace TelriDor.Web.Models
{

    /// <summary>
    /// Numbered from 1, so the default value 0 is not a valid member.
    /// </summary>
    public enum BillFormatType
    {
        /// <summary>
        /// Tax and Discount are single formats. All is a separate value, not a combination of
        /// flags.
        /// </summary>
        Tax = 1,
        Discount = 2,
        None = 3,
        All = 4
    }


    /// <summary>
    /// 单据类型
    /// </summary>
    [WebType]
    public enum BillType
    {
        #region 单据VchType类型相关

        /// <summary>
        /// 无类型
        /// </summary>
        NOT_VCHTYPE = -1,

        /// <summary>
        /// 现金费用单
        /// </summary>
        CASH_EXPENSE_VCHTYPE = 35,

        /// <summary>
        /// 借出销售单
        /// </summary>
        LEND_SALE_VCHTYPE = 89,

        /// <summary>
        /// 借入进货单
        /// </summary>
        BORROW_BUY_VCHTYPE = 73,

        /// <summary>
        /// 配货送货单
        /// </summary>
        SEND_GOODS_VCHTYPE = 119,

        /// <summary>
        /// 配货收货单
        /// </summary>
        GET_GOODS_VCHTYPE = 120,

        /// <summary>
        /// 期初入库单
        /// </summary>
        GET_TO_INIT_VCHTYPE = 132,

        /// <summary>
        /// 期初出库单
        /// </summary>
        EXPENSE_TO_INIT_VCHTYPE = 133,

        /// <summary>
        /// 收款单
        /// </summary>
        GET_MONEY_VCHTYPE = 117,

        /// <summary>
        /// 付款单
        /// </summary>
        SEND_MONEY_VCHTYPE = 118,

        /// <summary>
        /// 盘点单
        /// </summary>
        COUNT_VCHTYPE = 125,

        /// <summary>
        /// 客户退货单
        /// </summary>
        GUESTSALEBACK_VCHTYPE = 302,

        /// <summary>
        /// 客户收款单
        /// </summary>
        GUESTGET_VCHTYPE = 303,

        /// <summary>
        /// 客户付款单
        /// </summary>
        GUESTPAY_VCHTYPE = 304,

        /// <summary>
        /// 收款单
        /// </summary>
        GATHERING_VCHTYPE = 4,

        /// <summary>
        /// 费用单
        /// </summary>
        EXPENSE_HAPPEN_VCHTYPE = 5,

        /// <summary>
        /// 采购退货单
        /// </summary>
        BUYBACK_VCHTYPE = 6,

        /// <summary>
        /// 报损单
        /// </summary>
        LOSE_VCHTYPE = 9,

        /// <summary>
        /// 费用分摊单
        /// </summary>
        EXPENSE_ALLOCATE_VCHTYPE = 10,

        /// <summary>
        /// 销售单
        /// </summary>
        SALE_VCHTYPE = 11,

        /// <summary>
        /// 领用单
        /// </summary>
        GET_VCHTYPE = 14,

        /// <summary>
        /// 组装拆卸单
        /// </summary>
        PACKET_VCHTYPE = 16,

        /// <summary>
        /// 调拨单
        /// </summary>
        ALLOT_VCHTYPE = 17,

        /// <summary>
        /// 价格调整单
        /// </summary>
        PRICE_ALLOT_VCHTYPE = 21,

        /// <summary>
        /// 调拨申请单
        /// </summary>

        ALLOT_APPLY_VCHTYPE = 22,
        /// <summary>
        /// 调拨回单
        /// </summary>
        ALLOT_BACK_VCHTYPE = 23,
        /// <summary>
        /// 采购入库单
        /// </summary>
        BUY_VCHTYPE = 34,

        /// <summary>
        /// 用途费用单
        /// </summary>
        EXPENSE_VCHTYPE = 36,

        /// <summary>
        /// 销售退货单
        /// </summary>
        SALEBACK_VCHTYPE = 45,

        /// <summary>
        /// 价格调整单
        /// </summary>
        CHANGE_PRICE_VCHTYPE = 57,

        /// <summary>
        /// 付款单
        /// </summary>
        PAYMENT_VCHTYPE = 66,

        /// <summary>
        /// 借入单
        /// </summary>
        BORROW_VCHTYPE = 71,

        /// <summary>
        /// 借入还单
        /// </summary>
        BORROWBACK_VCHTYPE = 72,

        /// <summary>
        /// 余额调整单
        /// </summary>
        MONEY_CHANGE_VCHTYPE = 77,

        /// <summary>
        /// 计提折旧单
        /// </summary>
        FIXED_DEPRECIATION_VCHTYPE = 78,

        /// <summary>
        /// 固定资产购进单
        /// </summary>
        FIXED_BUY_VCHTYPE = 84,

        /// <summary>
        /// 固定资产出售单
        /// </summary>
        FIXED_SALE_VCHTYPE = 85,

        /// <summary>
        /// 借出单
        /// </summary>
        LEND_VCHTYPE = 87,

        /// <summary>
        /// 借出还单
        /// </summary>
        LENDBACK_VCHTYPE = 88,

        /// <summary>
        /// 其他收入单
        /// </summary>
        OTHER_INCOME_VCHTYPE = 93,

        /// <summary>
        /// 配货送货减费用单
        /// </summary>
        GETMONEY_REDUCE_VCHTYPE = 115,

        /// <summary>
        /// 配货收货加费用单
        /// </summary>
        GETMONEY_ADD_VCHTYPE = 116,

        /// <summary>
        /// 赠送单
        /// </summary>
        GIVEME_VCHTYPE = 126,

        /// <summary>
        /// 直接加工单
        /// </summary>
        PRODUCE_MOUDLE_VCHTYPE = 127,

        /// <summary>
        /// 付款加费用单
        /// </summary>
        PUTMONEY_ADD_VCHTYPE = 128,

        /// <summary>
        /// 付款减费用单
        /// </summary>
        PUTMONEY_REDUCE_VCHTYPE = 129,

        /// <summary>
        /// 收账加费用单
        /// </summary>
        PROCESSINGFEE_ADD_VCHTYPE = 130,

        /// <summary>
        /// 收账减费用单
        /// </summary>
        PROCESSINGFEE_REDUCE_VCHTYPE = 131,

        /// <summary>
        /// 配货申请单
        /// </summary>
        GIVE_VCHTYPE = 139,

        /// <summary>
        /// 委托销售发货单
        /// </summary>
        COMMISSION_SALE_SEND_VCHTYPE = 140,

        /// <summary>
        /// 委托销售收款单
        /// </summary>
        COMMISSION_SALE_GATHERING_VCHTYPE = 141,

        /// <summary>
        /// 委托销售退货单
        /// </summary>
        COMMISSION_SALE_BACK_VCHTYPE = 142,

        /// <summary>
        /// 委托销售价格调整单
        /// </summary>
        COMMISSION_SALE_CHANGE_PRICE_VCHTYPE = 143,

        /// <summary>
        /// 委托进货发货单
        /// </summary>
        COMMISSION_BUY_SEND_VCHTYPE = 144,

        /// <summary>
        /// 委托采购付款单
        /// </summary>
        COMMISSION_BUY_GATHERING_VCHTYPE = 145,

        /// <summary>
        /// 委托采购退货单
        /// </summary>
        COMMISSION_BUY_BACK_VCHTYPE = 146,

        /// <summary>
        /// 委托采购价格调整单
        /// </summary>
        COMMISSION_BUY_CHANGE_PRICE_VCHTYPE = 147,

        /// <summary>
        /// 特价结算单
        /// </summary>
        ADVANTAGE_VCHTYPE = 148,

        /// <summary>
        /// 特价管理单
        /// </summary>
        PRICEPROTECT_VCHTYPE = 149,

        /// <summary>
        /// 特价付款单
        /// </summary>
        ADVANTAGE_GET_VCHTYPE = 150,

        /// <summary>
        /// 销售订货单
        /// </summary>
        SALEORDER_VCHTYPE = 300,

        /// <summary>
        /// 采购订货单
        /// </summary>
        BUYORDER_VCHTYPE = 301,

        /// <summary>
        /// 零售销售单
        /// </summary>
        RETAILSALE_VCHTYPE = 305,

        /// <summary>
        /// 库存报警
        /// </summary>
        StockCheck_VCHTYPE = 306,

        /// <summary>
        /// 特价收款单
        /// </summary>
        PRICEPROTECT_GET_VCHTYPE = 151,

        /// <summary>
        /// 现金费用单
        /// </summary>
        EXPENSE_CASH_VCHTYPE = 158,

        /// <summary>
        /// 会计凭证
        /// </summary>
        ACCOUNT_CREDENCE_VCHTYPE = 159,

        /// <summary>
        /// 销售拿新退旧
        /// </summary>
        SALEGOODS_EXCHANGE_VCHTYPE = 160,

        /// <summary>
        /// 采购拿新退旧
        /// </summary>
        BUYGOODS_EXCHANGE_VCHTYPE = 161,

        /// <summary>
        /// 销售发票
        /// </summary>
        INVOICE_SALE_VCHTYPE = 162,

        /// <summary>
        /// 采购发票
        /// </summary>
        INVOICE_BUY_VCHTYPE = 163,

        /// <summary>
        /// 提成规则单
        /// </summary>
        TC_RULE_VCHTYPE = 164,

        /// <summary>
        /// 维修借件单
        /// </summary>
        WX_JIEJIAN_VCHTYPE = 165,

        /// <summary>
        /// 维修自修单
        /// </summary>
        WX_SELF_VCHTYPE = 166,

        /// <summary>
        /// 维修收回单
        /// </summary>
        WX_GETBACK_VCHTYPE = 167,

        /// <summary>
        /// 维修替换单
        /// </summary>
        WX_REPLACE_VCHTYPE = 168,

        /// <summary>
        /// 维修送修单
        /// </summary>
        WX_SEND_VCHTYPE = 169,

        /// <summary>
        /// 维修回送单
        /// </summary>
        WX_SENDBACK_VCHTYPE = 170,

        /// <summary>
        /// 维修送车单
        /// </summary>
        WX_CALL_VCHTYPE = 171,

        /// <summary>
        /// 维修开票单
        /// </summary>
        WX_GOTO_VCHTYPE = 172,

        /// <summary>
        /// 拉入单
        /// </summary>
        WX_IN_VCHTYPE = 173,

        /// <summary>
        /// Paired with WX_IN_VCHTYPE at 173. The two values are consecutive.
        /// </summary>
        WX_OUT_VCHTYPE = 174,

        /// <summary>
        /// 维修移库单
        /// </summary>
        WX_MOVE_VCHTYPE = 175,

        /// <summary>
        /// 亲朋储值
        /// </summary>
        QP_VIP_CZMONEY_VCHTYPE = 181, 

        /// <summary>
        /// 亲朋积分转现
        /// </summary>
        QP_CENTCHANGE_VCHTYPE = 183,

        /// <summary>
        /// 价格应答单
        /// </summary>
        PRICERESPONSE_VCHTYPE = 184,

        /// <summary>
        /// 价格询价单
        /// </summary>
        PRICEQUERY_VCHTYPE = 185,

        /// <summary>
        /// Part of a pair with STYPE_ALLOTIN_VCHTYPE, which is one higher. Value 186 is not used.
        /// </summary>
        STYPE_ALLOTOUT_VCHTYPE = 187,

        STYPE_ALLOTIN_VCHTYPE = 188,

        /// <summary>
        /// 预收款单
        /// </summary>
        PREGATHER_VCHTYPE = 189,

        /// <summary>
        /// 预付款单
        /// </summary>
        PREPAY_VCHTYPE = 190,

        /// <summary>
        /// 其它入库单
        /// </summary>
        OTHERINBILLL_VCHTYPE = 201,

        /// <summary>
        /// 其它出库单
        /// </summary>
        OTHEROUTBILL_VCHTYPE = 202,

        /// <summary>
        /// 序列号拆分单
        /// </summary>
        SERIALEDIVILL_VCHTYPE = 203,

        /// <summary>
        /// 请购单
        /// </summary>
        BUYREQUESTBILL_VCHTYPE = 204,

        /// <summary>
        /// 采购运费单
        /// </summary>
        BUYSHAREFEEBILL_VCHTYPE = 205,

        /// <summary>
        /// 销售运费单
        /// </summary>
        SALESHAREFEEBILL_VCHTYPE = 206,

        /// <summary>
        /// The name does not follow the _VCHTYPE suffix. Code that matches on names must list it
        /// separately.
        /// </summary>
        VoucherBill_PassVch = 210,

        /// <summary>
        /// PriceBaseData_VCHTYPE is 211, right after VoucherBill_PassVch at 210.
        /// </summary>
        PriceBaseData_VCHTYPE = 211,

        /// <summary>
        /// 固定资产增加单
        /// </summary>
        FIXED_ADD_VCHTYPE = 212,

        /// <summary>
        /// 固定资产减少单
        /// </summary>
        FIXED_REDUCE_VCHTYPE = 213,

        /// <summary>
        /// 资产设备转移单
        /// </summary>
        DEP_VCHTYPE = 214,

        /// <summary>
        /// 零售退货
        /// </summary>
        RetailBackBill = 215,

        /// <summary>
        /// 促销策略
        /// </summary>
        PromoRuleBill = 216,

        /// <summary>
        /// 复合定价
        /// </summary>
        COMPLEX_PRICERULE = 217,

        /// <summary>
        /// 固定资产盘点单
        /// </summary>
        FIXED_CHECK = 307,

        /// <summary>
        /// Sits at 308 among the 3xx values and is unrelated to VoucherBill_PassVch at 210.
        /// </summary>
        VoucherCommonlyBill_PassVch = 308,
        /// <summary>
        /// 提成规划设置单
        /// </summary>
        COMMISSIONPLANSETTING = 309,

        /// <summary>
        /// 资金划拨
        /// </summary>
        CAPITAL_TRANSFER = 310,

        /// <summary>
        /// 新提成单
        /// </summary>
        NEW_TC_BILL_VCHTYPE = 311,

        /// <summary>
        /// 亲朋储值
        /// </summary>
        QP_VIP_PLADDMONEY_VCHTYPE = 312,

        /// <summary>
        /// 转移积分单
        /// </summary>
        VIP_XFTZ_VCHTYPE = 601,

        /// <summary>
        /// 增减积分单
        /// </summary>
        VIP_JFTZ_BILL = 602,
        #endregion

        #region 生产相关
        /// <summary>
        /// 询价单
        /// </summary>
        APPRAISAL_VCHTYPE = 400,

        /// <summary>
        /// 询价单返回
        /// </summary>
        APPRAISAL_BACK_VCHTYPE = 401,

        /// <summary>
        /// 发货单
        /// </summary>
        SEND_VCHTYPE = 402,

        /// <summary>
        /// 发货单-生产退料
        /// </summary>
        SEND_BACK_VCHTYPE = 403,

        /// <summary>
        /// 收料单
        /// </summary>
        BUY_RECEIPT_VCHTYPE = 404,

        /// <summary>
        /// 回货单
        /// </summary>
        SALE_RECEIPT_VCHTYPE = 405,

        /// <summary>
        /// 款后生产取消核销单
        /// </summary>
        WLCancelAfterVerification = 450,

        /// <summary>
        /// 固定资源变化单
        /// </summary>
        FIXED_CHANGE_VCHTYPE = 410,

        /// <summary>
        /// 固定资源拆分单
        /// </summary>
        FIXED_SPLITE_VCHTYPE = 411,

        /// <summary>
        /// 上架单
        /// </summary>
        ONSHELVESBILL_VCHTYPE = 412,

        /// <summary>
        /// 挑拣单
        /// </summary>
        PICKBILL_VCHTYPE = 413,

        /// <summary>
        /// Paired with TRANSPORTSHAREFEEBILL_VCHTYPE at 415.
        /// </summary>
        TRANSPORTBILL_VCHTYPE = 414,

        /// <summary>
        /// The values after this one skip to 418, so 416 and 417 are not used in this enum.
        /// </summary>
        TRANSPORTSHAREFEEBILL_VCHTYPE = 415,

        /// <summary>
        /// 期初受限库存入库单
        /// </summary>
        LIMIT_STORAGE_STOCKINBILL_QUERY = 418,

        /// <summary>
        /// 期初受限库存出库单
        /// </summary>
        LIMIT_STORAGE_STOCKOUTBILL_QUERY = 419,

        /// <summary>
        /// 期初受限库存调拨单
        /// </summary>
        LIMIT_STORAGE_ALLOTBILL_QUERY = 420,

        /// <summary>
        /// 期初受限库存出库实体单
        /// </summary>
        LIMIT_INI_ENTITYSTOCKOUT = 421,

        /// <summary>
        /// 期初受限库存入库实体单
        /// </summary>
        LIMIT_INI_ENTITYPUTINSTORAGE = 422,
        #endregion

        #region 组合商品
        /// <summary>
        /// 单据模板
        /// </summary>
        COMBINATION_TEMPLATE = 406,

        /// <summary>
        /// 订单
        /// </summary>
        COMBINATION_ORDERBILL_VCHTYPE = 313,

        /// <summary>
        /// 销售
        /// </summary>
        COMBINATION_SALEBILL_VCHTYPE = 12,

        /// <summary>
        /// 销售退货
        /// </summary>
        COMBINATION_SALEBACKBILL_VCHTYPE = 46,
        #endregion

        #region 自制相关
        /// <summary>
        /// 自制需求单
        /// </summary>
        SELFMADE_PLAYBILL_VCHTYPE = 700,

        /// <summary>
        /// 自制生产任务单
        /// </summary>
        SELFMADE_TASKBILL_VCHTYPE = 701,

        /// <summary>
        /// 材料需求单
        /// </summary>
        MRP_VCHTYPE = 702,

        /// <summary>
        /// 自制领料单
        /// </summary>
        SELFMADE_MATERIALBILL_VCHTYPE = 703,

        /// <summary>
        /// 自制退料单
        /// </summary>
        SELFMADE_MATERIALBACKBILL_VCHTYPE = 704,

        /// <summary>
        /// 自制生产入库单
        /// </summary>
        SELFMADE_RECEIVEBILL_VCHTYPE = 705,

        /// <summary>
        /// 自制费用单
        /// </summary>
        SELFMADE_SHAREFEEBILL_VCHTYPE = 706,

        /// <summary>
        /// 自制委外发料单
        /// </summary>
        SELFMADE_DISPATCHBILL_VCHTYPE = 707,

        /// <summary>
        /// 自制委外产品交货单
        /// </summary>
        SELFMADE_HANDOVERBILL_VCHTYPE = 708,

        /// <summary>
        /// 自制生产工票
        /// </summary>
        SELFMADE_TICKET_VCHTYPE = 709,

        /// <summary>
        /// 自制生产盘点入库单
        /// </summary>
        SELFMADE_STOCKCHECKBILL_VCHTYPE = 710,

        /// <summary>
        /// 自制生产损失单
        /// </summary>
        SELFMADE_LOSS_VCHTYPE = 711,

        /// <summary>
        /// 自制生产溢余单
        /// </summary>
        SELFMADE_OVERFLOW_VCHTYPE = 712,
        /// <summary>
        /// 自制需求调整单 (numbers not shown by the project)
        /// </summary>
        PlanAdjust = 3700,

        /// <summary>
        /// 自制需求确认单 (numbers not shown by the project)
        /// </summary>
        PlanConform = 3701,
        #endregion

        #region 外协相关
        /// <summary>
        /// 自制需求单
        /// </summary>
        SUBCONTRACT_PLAYBILL_VCHTYPE = 800,

        /// <summary>
        /// 外协生产任务单
        /// </summary>
        SUBCONTRACT_TASKBILL_VCHTYPE = 801,

        /// <summary>
        /// 外协生产领料单
        /// </summary>
        SUBCONTRACT_MATERIALBILL_VCHTYPE = 802,

        /// <summary>
        /// 外协生产退料单
        /// </summary>
        SUBCONTRACT_MATERIALBACKBILL_VCHTYPE = 803,

        /// <summary>
        /// 外协生产入库单
        /// </summary>
        SUBCONTRACT_RECEIVEBILL_VCHTYPE = 804,

        /// <summary>
        /// 外协生产退货单
        /// </summary>
        SUBCONTRACT_BACKBILL_VCHTYPE = 805,

        /// <summary>
        /// 外协生产费用单
        /// </summary>
        SUBCONTRACT_FEEBILL_VCHTYPE = 806,

        /// <summary>
        /// 外协生产运费单
        /// </summary>
        SUBCONTRACT_SHAREFEEBILL_VCHTYPE = 807,

        /// <summary>
        /// 外协生产盘点入库单
        /// </summary>
        SUBCONTRACT_STOCKCHECKBILL_VCHTYPE = 808,

        /// <summary>
        /// 外协生产损失单
        /// </summary>
        SUBCONTRACT_LOSS_VCHTYPE = 809,

        /// <summary>
        /// 外协生产溢余单
        /// </summary>
        SUBCONTRACT_OVERFLOW_VCHTYPE = 810,
        /// <summary>
        /// 原材料通知单在途 (numbers not shown by the project)
        /// </summary>
        原材料通知单在途 = 3702,

        /// <summary>
        /// 半成品通知单在途 (numbers not shown by the project)
        /// </summary>
        半成品通知单在途 = 3703,

        /// <summary>
        /// 外协发料通知单在途 (numbers not shown by the project)
        /// </summary>
        外协发料通知单在途 = 3704,
        #endregion

        #region 品质相关
        /// <summary>
        /// 采购品质委外发料
        /// </summary>
        BUY_PQSENDBILL_VCHTYPE = 107,

        /// <summary>
        /// 采购品质验货
        /// </summary>
        BUY_QCBILL_VCHTYPE = 108,

        /// <summary>
        /// 采购品质验退
        /// </summary>
        BUY_REJECTBILL_VCHTYPE = 109,

        /// <summary>
        /// 采购品质追加检验
        /// </summary>
        BUY_QCItemsBILL_VCHTYPE = 111,

        /// <summary>
        /// 采购品质委外发料
        /// </summary>
        SELFMADE_PQSENDBILL_VCHTYPE = 727,

        /// <summary>
        /// 采购品质验货
        /// </summary>
        SELFMADE_QCBILL_VCHTYPE = 728,

        /// <summary>
        /// 采购品质验退
        /// </summary>
        SELFMADE_REJECTBILL_VCHTYPE = 729,

        /// <summary>
        /// 采购品质追加检验
        /// </summary>
        SELFMADE_QCITEMSBILL_VCHTYPE = 730,

        /// <summary>
        /// 采购品质委外发料
        /// </summary>
        SUBCONTRACT_PQSENDBILL_VCHTYPE = 827,

        /// <summary>
        /// 采购品质验货
        /// </summary>
        SUBCONTRACT_QCBILL_VCHTYPE = 828,

        /// <summary>
        /// 采购品质验退
        /// </summary>
        SUBCONTRACT_REJECTBILL_VCHTYPE = 829,

        /// <summary>
        /// 采购品质追加检验
        /// </summary>
        SUBCONTRACT_QCITEMSBILL_VCHTYPE = 830,
        #endregion

        #region 其他单据类型（BillIndexHelper、BillTypesHelper）
        // numbers not shown by the project
        /// <summary>
        /// 应收应付款（应收）
        /// </summary>
        ARBill = 831,

        /// <summary>
        /// 应收应付款（应付）
        /// </summary>
        APBill = 832,

        /// <summary>
        /// 往来期初
        /// </summary>
        ARInitialAmount = 833,

        /// <summary>
        /// 期初余额
        /// </summary>
        InitialBalance = 834,

        /// <summary>
        /// 收付款单（收付记应付）
        /// </summary>
        GatheringMoney = 835,

        /// <summary>
        /// 收付款单（收付记应收）
        /// </summary>
        GatheringPayBill = 836,

        /// <summary>
        /// 红字退款
        /// </summary>
        GatheringOutNegative = 837,

        /// <summary>
        /// 蓝字退款
        /// </summary>
        GatheringOut = 838,

        /// <summary>
        /// 费用单退款
        /// </summary>
        FeeRefund = 839,

        /// <summary>
        /// 会员充值退款
        /// </summary>
        VIPCBack = 840,

        /// <summary>
        /// 发票标记
        /// </summary>
        InvoiceSign = 841,

        /// <summary>
        /// 发票标记修改
        /// </summary>
        InvoiceSignUpdate = 842,

        /// <summary>
        /// 票据收取
        /// </summary>
        ReceiptReceiving = 843,

        /// <summary>
        /// 票据转出
        /// </summary>
        ReceiptReceivingUpdate = 844,

        /// <summary>
        /// 移动销售单
        /// </summary>
        CoreSale = 845,

        /// <summary>
        /// 移动采购单
        /// </summary>
        CorePurchase = 846,

        /// <summary>
        /// 库存类单据
        /// </summary>
        Savings = 847,

        /// <summary>
        /// 联销配货单
        /// </summary>
        AllAllotContract = 848,

        /// <summary>
        /// 发货通知单
        /// </summary>
        DeliveryNoticeProp = 849,

        /// <summary>
        /// 转账单
        /// </summary>
        TransferProp = 850,

        /// <summary>
        /// 采购报价单
        /// </summary>
        BuyPQ = 851,

        /// <summary>
        /// 采购报价审核
        /// </summary>
        BuyPQAudit = 852,

        /// <summary>
        /// 采购报价修改
        /// </summary>
        StocksApplicationSheet = 853,

        /// <summary>
        /// 采购配件报价单
        /// </summary>
        BuyPQForParts = 854,

        /// <summary>
        /// 自制报价单
        /// </summary>
        SelfmadePQ = 855,

        /// <summary>
        /// 自制报价审核
        /// </summary>
        SelfmadePQAudit = 856,

        /// <summary>
        /// 自制报价修改
        /// </summary>
        StocksApplicationSheetSellForProperty = 857,

        /// <summary>
        /// 生产配件报价单
        /// </summary>
        SelfmadePQForParts = 858,

        /// <summary>
        /// 委外报价单
        /// </summary>
        SubcontractPQ = 859,

        /// <summary>
        /// 委外报价审核
        /// </summary>
        SubcontractPQAudit = 860,

        /// <summary>
        /// 委外报价修改
        /// </summary>
        StocksApplicationSheetSubcontract = 861,

        /// <summary>
        /// 委外配件报价单
        /// </summary>
        SubcontractPQForParts = 862,

        /// <summary>
        /// 商品生产单
        /// </summary>
        SelfMake = 863,

        /// <summary>
        /// 商品生产单修改
        /// </summary>
        SelfMakeUpdate = 864,

        /// <summary>
        /// 商品生产单审核
        /// </summary>
        SelfMakeVerify = 865,

        /// <summary>
        /// 商品生产退料单
        /// </summary>
        SelfMadeReturn = 866,

        /// <summary>
        /// 生产订单修改
        /// </summary>
        SelfMadeOrderUpdate = 867,

        /// <summary>
        /// 商品生产入库
        /// </summary>
        SelfMadeStockIn = 868,

        /// <summary>
        /// 商品生产入库修改
        /// </summary>
        SelfMadeStockInUpdate = 869,

        /// <summary>
        /// 委外单
        /// </summary>
        Subcontract = 870,

        /// <summary>
        /// 委外单修改
        /// </summary>
        SubcontractUpdate = 871,

        /// <summary>
        /// 委外单审核
        /// </summary>
        SubcontractVerify = 872,

        /// <summary>
        /// 委外单退回
        /// </summary>
        SubcontractReturn = 873,

        /// <summary>
        /// 委外订单修改
        /// </summary>
        SubcontractOrderUpdate = 874,

        /// <summary>
        /// 商品委外入库
        /// </summary>
        SubcontractStockIn = 875,

        /// <summary>
        /// 商品委外入库修改
        /// </summary>
        SubcontractStockInUpdate = 876,

        /// <summary>
        /// 委外费用分摊修改
        /// </summary>
        SubcontractFeeApportionUpdate = 877,

        /// <summary>
        /// 成品入库单
        /// </summary>
        FacProductInto = 878,

        /// <summary>
        /// 成品入库单修改
        /// </summary>
        FacProductIntoUpdate = 879,

        /// <summary>
        /// 成品入库单审核
        /// </summary>
        FacProductIntoCheck = 880,

        /// <summary>
        /// 批发单
        /// </summary>
        WholeSaleProp = 881,
        #endregion

        #region 单据公共服务（040）所用的单据类型
        // numbers not shown by the project
        ProductOut = 882,
        ProductOutOrder = 883,
        ProductIn = 884,
        CompanyPurchase = 886,
        StartBillCompanyFit = 887,
        AccountReceipts = 888,
        OtherReceipt = 889,
        CompanySale = 890,
        AccountsPayable = 891,
        SaleReturn = 892,
        CompanySaleQuotation = 893,
        ReceiptPayBilling = 894,
        AccountingCollection = 895,
        PurchaseDelivery = 896,
        PurchaseBill = 897,
        PurchaseReturned = 898,
        SalesDelivery = 899,
        PriceChange = 900,
        AccountReceivable = 901,
        GoodsReturndraft = 902,
        BuyGodslotteryOrder = 903,
        GoodsSelloutdraft = 904,
        Salegoodsexchange = 905,
        ProcurementGoodsordersDraft = 906,
        BuyGoodsExchangeDraft = 907,
        RetailDraft = 908,
        ChangeBill = 909,
        SubcontractArap = 910,
        GoodsExchangeBill = 911,
        ArapSmallBill = 912,
        FlowBill = 913,
        GoodsGoodsMinRequireBill = 914,
        InBill = 915,
        OutBill = 916,
        会展开票 = 917,
        采购退单 = 918,
        采购单 = 919,
        退货退单 = 920,
        拆装单 = 921,
        生产单 = 922,
        拆卸单 = 923,
        零售出库单 = 924,
        采购进货单 = 925,
        Payaccounts = 926,
        BenefitAdd = 927,
        SubcontractOut = 928,
        ChangeOut = 929,
        ChangeIn = 930,
        StartWorkShopQty = 931,
        OrdinaryBuy = 932,
        ServiceBuy = 933,
        BeaverageBuy = 934,
        ConsignmentBuy = 935,
        NeatlyConsignmentBuy = 936,
        PurchaseReplacement = 937,
        RetailPurchaseReplacement = 938,
        BrandBuy = 939,
        BrandCsBuy = 940,
        OverseasBuyBill = 941,
        ItemOverseasBuyBill = 942,
        OverseasOnwayBuyBill = 943,
        FinanceClearBuy = 944,
        ProjectConsignmentBuy = 945,
        PurchasePriceAdjust = 946,
        BrandItemConsignmentBuy = 947,
        SalesReturn = 948,
        OrdinarySale = 949,
        ServingSale = 950,
        RetailSale = 951,
        BeaverageSale = 952,
        ConsignmentSale = 953,
        WholesaleConsignmentSale = 954,
        NeatlyConsignmentSale = 955,
        SalesIssue = 956,
        PschingMall = 957,
        BrandIssue = 958,
        OverseasSale = 959,
        OverseasCn = 960,
        OverseasOnwayBill = 961,
        OverseasLady = 962,
        FinanceClearSale = 963,
        ProjectConsignmentSale = 964,
        SalesPriceAdjust = 965,
        CashPointRedeemItem = 966,
        BrandItemConsignmentSale = 967,
        PurchaseAccept = 968,
        InventoryApprove = 969,
        ConsignmentBuyRequest = 970,
        BrandPurchaseAccept = 971,
        BrandPriceAdjust = 972,
        BrandPurchasePlan = 973,
        BrandPreBuyBill = 974,
        BrandPreBuyBillItem = 975,
        OverseasPurchaseAccept = 976,
        OrderShipment = 977,
        PschingBill = 978,
        BrandPriceAdjustItem = 979,
        BITMoveUntread = 980,
        ProductionMaterialPlus = 981,
        ItNoticeDirect = 982,
        ItNoticeSale = 983,
        ProductionOrder = 984,
        MaterialSheet = 985,
        FoundryOrder = 986,
        Service = 987,
        ProductParts = 988,
        CollatePart = 989,
        LabelPrint = 990,
        CardPrint = 991,
        ProduceUnitReply = 992,
        ProducePartReport = 993,
        ProduceProcessReport = 994,
        ItNoticeRequest = 995,
        ItNoticeBuy = 996,
        ItNoticeFollow = 997,
        ItNoticeReward = 998,
        ItNoticeRepair = 999,
        ItNoticeScrap = 1000,
        OperateSignTime = 1001,
        ProduceClockOn = 1002,
        ProduceClockOff = 1003,
        ProduceWorkReport = 1004,
        Product = 1005,
        Repair = 1006,
        TransformPurchase = 1007,
        TransformPurchaseRetreat = 1008,
        SubcontractIn = 1009,
        SubcontractRetreat = 1010,
        TransferOut = 1011,
        TransferIn = 1012,
        SaleRetreat = 1013,
        ExpressBack = 1014,
        采购预算 = 1015,
        外购入库 = 1016,
        外购退货 = 1017,
        采购材料检验单 = 1018,
        采购费用单 = 1019,
        采购运费单 = 1020,
        海关代缴进口增值税发票 = 1021,
        进口资料登记 = 1022,
        采购根据销售断码 = 1023,
        采购运费分摊单 = 1024,
        采购运费分摊单删除 = 1025,
        采购发票退回 = 1026,
        采购发票根据订单 = 1027,
        采购发票根据检验 = 1028,
        采购发票根据入库 = 1029,
        出口发票 = 1030,
        销售预算 = 1031,
        发票 = 1032,
        批核 = 1033,
        套装出货 = 1034,
        换货出货 = 1035,
        销售工销开票 = 1036,
        成品入库 = 1037,
        生产退料 = 1038,
        组装确认 = 1039,
        出口装箱 = 1040,
        销售通知 = 1041,
        备料单 = 1042,
        送货单 = 1043,
        零售确认 = 1044,
        OffsetOrder = 1045,
        欠货调配 = 1046,
        开票计划 = 1047,
        委托收货 = 1048,
        委托发货 = 1049,
        借料出库 = 1050,
        还料入库 = 1051,
        委外订单 = 1052,
        拆零入库 = 1053,
        拆零出库 = 1054,
        表装单 = 1055,
        进仓单 = 1056,
        形态转换退回单 = 1057,
        采购加工退回单 = 1058,
        生产加工退回单 = 1059,
        组装分拆退回单 = 1060,
        采购加工单 = 1061,
        #endregion

        #region 通用模块（041）的单据删除所用的单据类型
        // numbers not shown by the project
        盘盈入库单 = 1301,
        销售发货单 = 1302,
        拆分单 = 1303,
        入库上架 = 1304,
        出库下架 = 1305,
        移库下架 = 1306,
        退库上架 = 1307,
        资产领料单 = 1308,
        生产领料单 = 1309,
        生产退料单 = 1310,
        生产补料单 = 1311,
        生产完工确认 = 1312,
        委外领料单 = 1313,
        委外退料单 = 1314,
        生产领料单_自制 = 1315,
        生产完工确认_自制 = 1316,
        生产发料单 = 1317,
        资产发料单 = 1318,
        InventoryProfitLossBill = 1319,
        GiroIncome = 1320,
        GiroPay = 1321,
        CustomStatement = 1322,
        FundBill = 1323,
        #endregion

        #region 通用模块（041）的校验所用的单据类型
        // numbers not shown by the project
        OutSourcingOrder = 1062,
        OutSourcingFinished = 1063,
        AccountAdjust = 1064,
        FundJointCheck = 1065,
        TransferOrder = 1066,
        ProductTransfer = 1067,
        SaleRequisition = 1068,
        通用制单 = 1069,
        BOM_ING = 1070,
        bilZB = 1071,
        BR_CANCELRETURNFORM = 1072,
        BR_CANCELINSTORE = 1073,
        BR_PROMY_INSTORE_M = 1074,
        BR_PROMY_RETURN_M = 1075,
        BR_PROMY_INSTORE_R = 1076,
        BR_PROMY_RETURN_R = 1077,
        BR_OTHERINSTORE = 1078,
        BR_OTHERISSUE = 1079,
        BR_APPROPRIATION = 1080,
        BR_PAYMENTORDER = 1081,
        BR_REQUREFORM = 1082,
        #endregion

        #region 通用模块（041）的选择器所用的单据类型
        // numbers not shown by the project
        产品组装单 = 1101,
        产品拆卸单 = 1102,
        入库盘点单 = 1103,
        出库盘点单 = 1104,
        商品报价 = 1105,
        期初数量录入 = 1106,
        采购合同 = 1107,
        销售合同 = 1108,
        采购申请 = 1109,
        销售申请 = 1110,
        生产补料 = 1111,
        调整出库 = 1112,
        生产完工 = 1113,
        虚拟销售出库 = 1114,
        虚拟销售订单 = 1115,
        生产订单 = 1116,
        生产工单 = 1117,
        销售发货 = 1118,
        采购问题 = 1119,
        委托单 = 1120,
        受托单 = 1121,
        生产领料 = 1122,
        销售问题 = 1123,
        虚拟生产领料单 = 1124,
        生产装配单 = 1125,
        虚拟生产退料单 = 1126,
        虚拟完工入库单 = 1127,
        调整入库 = 1128,
        虚拟生产装配 = 1129,
        费用合同 = 1130,
        FEmpIn = 1131,
        BuildInBound = 1132,
        RWBuyOut = 1133,
        RWSaleOut = 1134,
        ChangeStockOrder = 1135,
        SendToRepair = 1136,
        ProcessOutBound = 1137,
        ProcessIssue = 1138,
        ProcessStockIn = 1139,
        SubcontractBuyOut = 1140,
        SubcontractBuyIssue = 1141,
        DirectSalesOrder = 1142,
        LendOutOrder = 1143,
        ExamineOrder = 1144,
        ProductInbound = 1145,
        SubcontractBuyIn = 1146,
        AssemblyOrder = 1147,
        ItemAssemblyOutbound = 1148,
        PurchaseOrderBill = 1149,
        CGJHD = 1150,
        BILLTYPE_ShippingNotice = 1151,
        BILLTYPE_ShippingNoticeAuditor = 1152,
        BILLTYPE_ShippingNoticeOtherAudit = 1153,
        BILLTYPE_ShippingNoticeQCAudit = 1154,
        PurchasePredeterminedOrderBill = 1155,
        PurchaseGoodsRequestBill = 1156,
        PurchaseGoodsBill = 1157,
        PurchaseReturnGoodsBill = 1158,
        单据余额 = 1159,
        BuyApplyOrder = 1160,
        外加工收货单 = 1161,
        外加工退货单 = 1162,
        自制票单 = 1165,
        组合装销售订单 = 1166,
        PQPurchaseBill = 1167,
        SaleBillStest = 1168,
        GoodsOutStest = 1169,
        PartnerReceiveBalance = 1170,
        PartnerChangeIn = 1171,
        CustomerChangeOut = 1172,
        PQ = 1173,
        PQS = 1174,
        WQS = 1175,
        QC = 1176,
        QCS = 1177,
        WQC = 1178,
        S = 1179,
        SSeal = 1180,
        SCommon = 1181,
        SO = 1182,
        采购收货单 = 1185,
        自制加工单 = 1186,
        委外进货单 = 1187,
        SelfMadeRequest = 1188,
        SelfMakePlan = 1189,
        SubcontractRequest = 1190,
        BuyPc = 1191,
        BT_GATHERING8 = 1193,
        BT_PAYMENT_ACCEPTED = 1194,
        BT_CASH = 1195,
        BT_REIMBURSEMENT = 1196,
        BT_BORROW_MONEY101 = 1197,
        BT_CAPITAL_SALARY_PORTION = 1198,
        BT_CAPITAL_SALARY_PORTION_PAY = 1199,
        BT_CAPITAL_DIVIDEND = 1200,
        BT_FEE = 1201,
        BT_ZHUANZHANG = 1202,
        InStock = 1203,
        OutStock = 1204,
        BT_ORDER_SALE_ADJUST = 1205,
        BT_QUOTE = 1206,
        BT_SALEOUTSTOCK = 1207,
        BT_PURCHARE_ORDER_ADJUST = 1208,
        BT_PURCHARE_QUOTE = 1209,
        BT_PURCHARE_ARRIVAL = 1210,
        BT_ORDER_EXPENSES = 1211,
        BT_PURCHARE_EXPENSES = 1212,
        Quote_Buy = 1213,
        WithinBuy = 1214,
        WithinOut = 1215,
        WithinAssemble = 1216,
        Store = 1217,
        Quote = 1218,
        ExpenseNote = 1219,
        Quote_Return_Buy = 1220,
        Quote_Return_Sell = 1221,
        Quote_Sell = 1222,
        CredenceCheck = 1223,
        ExpenseAdjust = 1224,
        IncomeNote = 1225,
        CapitalAllocation = 1226,
        FundInit = 1227,
        BankReconciliationForm = 1228,
        CheckOut = 1229,
        CheckIn = 1230,
        StrikeBalance = 1231,
        Transfer = 1232,
        CheckOutStore = 1233,
        CheckInStore = 1234,
        CheckOutSingle = 1235,
        CheckInSingle = 1236,
        ExpenseNoteStype = 1237,
        Quote_Sell_Stype = 1238,
        StoreOut = 1239,
        PreferenceStore = 1240,
        PreferenceStoreOut = 1241,
        WithinBuyReturn = 1242,
        WithinSell = 1243,
        WithinSellReturn = 1244,
        WithinEnter = 1245,
        WithinApplication = 1246,
        WithinAssembleOut = 1247,
        #endregion

        #region 通用模块（041）的往来单位打印所用的单据类型
        // numbers not shown by the project
        WholesaleOrder = 1401,
        WholesaleWgOrder = 1402,
        PackageBill = 1403,
        BusinessOrder = 1404,
        PurchasePrice = 1405,
        PurchasePriceCash = 1406,
        RestaurantOrder = 1407,
        SaleDelivery = 1408,
        PurchaseBillCash = 1409,
        PurchaseInspect = 1410,
        PurchaseInspectCash = 1411,
        PurchaseInspectTax = 1412,
        PurchasePriceTax = 1413,
        PurchasePriceTaxCash = 1414,
        SaleDeliveryReject = 1415,
        SaleDeliveryChange = 1416,
        BusinessApproach = 1417,
        SalePrice = 1418,
        PurchaseRejectTax = 1419,
        PurchaseRejectTaxCash = 1420,
        PurchasePayment = 1421,
        PurchasePaymentCash = 1422,
        SaleReject = 1424,
        SaleBillOld = 1425,
        MacaoSaleBill = 1426,
        PurchaseRejectPriceTax = 1427,
        PurchaseRejectPriceTaxTax = 1428,
        SaleRejectPriceTax = 1429,
        SaleRejectPriceTaxTax = 1430,
        SaleDeliveryBackTax = 1431,
        SaleDeliveryTax = 1432,
        SaleAdjust = 1433,
        SaleAdjTax = 1434,
        SaleSubsidy = 1435,
        SaleSubsidyTax = 1436,
        CostInAdjTax = 1437,
        PriceAdjustOrder = 1438,
        PriceAdjustInspectOrder = 1439,
        PriceAdjustSaleOrder = 1440,
        PriceAdjustSaleOrderTax = 1441,
        CostAdjustOrder = 1442,
        CostAdjustOrderTax = 1443,
        PayPlan = 1444,
        PayApply = 1445,
        PayApplyPayment = 1446,
        AdvanceApply = 1447,
        AdvanceApplyPayment = 1448,
        DealPayment = 1449,
        WeatherSaleBill = 1450,
        #endregion

        #region 核心模块公共部分（044 Common）所用的单据类型
        // numbers not shown by the project
        CounterpartPrice = 2500,
        SerialCollection = 2501,
        ExportDeclaration = 2502,
        Grasp_Bill_AdjustMoreMore = 2503,
        Grasp_Bill_CheckMoreMore = 2504,
        Grasp_Bill_AdjustSingle = 2505,
        #endregion

        #region 核心模块页面（045 Stocks）所用的单据类型
        // numbers not shown by the project (the numbers in the names are not the bills' own: 184 is 价格应答单's)
        /// <summary>
        /// 暂估入库单
        /// </summary>
        ESTIMATE_RK_184 = 2800,
        /// <summary>
        /// 暂估出库单
        /// </summary>
        ESTIMATE_CK_195 = 2801,
        #endregion
        /// <summary>
        /// 自制利润测算单 (numbers not shown by the project)
        /// </summary>
        SELFMADEPROFIT = 3750,
        /// <summary>
        /// 自制追加检验单（来源为送检单时的自定义字段） (numbers not shown by the project)
        /// </summary>
        SELFMADE_QCITEMSBILL_PQ = 3751,
        /// <summary>
        /// 委外追加检验单的自定义字段（来源为委外报验单时） (numbers not shown by the project)
        /// </summary>
        SUBCONTRACT_QCITEMSBILL_PQ = 3850,
        /// <summary>
        /// 自制生产任务选单 (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill = 4000,
        /// <summary>
        /// 自制生产任务选单（领料） (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill_Issue = 4001,
        /// <summary>
        /// 自制生产任务选单（退料） (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill_IssueMaterial = 4002,
        /// <summary>
        /// 自制生产任务选单（完工验收） (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill_ReachIn = 4003,
        /// <summary>
        /// 自制生产任务选单（返工） (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill_Rework = 4004,
        /// <summary>
        /// 自制生产任务选单（委外） (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill_Trus = 4005,
        /// <summary>
        /// 自制生产任务选单（无工序委外） (numbers not shown by the project)
        /// </summary>
        GP_SelfMadeTaskBill_NoProcedureTrus = 4006,
        /// <summary>
        /// 往来对账生成收付款单 (numbers not shown by the project)
        /// </summary>
        AR_AP_AUTO_GENERATE_BILL = 4200,
        /// <summary>
        /// 库存单据 (numbers not shown by the project)
        /// </summary>
        StockBill = 4250,
        /// <summary>
        /// 费用单 (numbers not shown by the project)
        /// </summary>
        FeeBill = 4251,
        /// <summary>
        /// 退运费单 (numbers not shown by the project)
        /// </summary>
        RetreatFreightBill = 4252,
        /// <summary>
        /// 组装拆卸单 (numbers not shown by the project)
        /// </summary>
        AssembleDisassembleBill = 4253,
        /// <summary>
        /// 领料单 (numbers not shown by the project)
        /// </summary>
        TallyBill = 4254,
        /// <summary>
        /// 委外发料单 (numbers not shown by the project)
        /// </summary>
        VchStockAlterBill = 4255,
        /// <summary>
        /// 采购单据 (numbers not shown by the project)
        /// </summary>
        PurchaseApplyBill = 4256,
        /// <summary>
        /// 委外单 (numbers not shown by the project)
        /// </summary>
        SubcontractBill = 4257,
        /// <summary>
        /// 委外单据 (numbers not shown by the project)
        /// </summary>
        ReplaceoffBill = 4258,
        /// <summary>
        /// 销售出库 (numbers not shown by the project)
        /// </summary>
        DeliverySale = 4259,
        /// <summary>
        /// 采购入库 (numbers not shown by the project)
        /// </summary>
        IncomeBuy = 4260,
        // the bill copy service's kinds (numbers not shown by the project)
        THinStockBill = 4261,
        TIssueBill = 4262,
        TIssueProduct = 4263,
        TransitBill = 4264,
        EquityClaim = 4265,
        EquityClaimBackWard = 4266,
        ExpenseShareBill = 4267,
        ExpenseShareSchemeBill = 4268,
        ExpenseShareScheme_Manufacture = 4269,
        ExpenseShareScheme_Subcontract = 4270,
        MemberPrestorageBatchBill = 4271,
        MemberPrestorageBill = 4272,
        // numbers not shown by the project: the purchase send-bill's generation record, and the sale kinds the customer profile's recent sales split by
        BuyPQSendToBuyQCJob = 4300,
        分销零售单 = 4301,
        深淘退货单 = 4302,
        零售开票单 = 4303,
        商品兑换单 = 4304,
        // numbers not shown by the project: the kinds the API picks a bill code's warehouse by, and its buy bill's period orders (QQD)
        OM_DirectSale = 4650,
        Purchase_Direct = 4651,
        CostAdjust = 4652,
        OtherStockAdjust = 4653,
        投入生产 = 4654,
        接收完成品 = 4655,
        Manufacture_Finished = 4656,
        Subctr = 4657,
        QQD = 4658,
        // numbers not shown by the project: the generation records of the manufacture report pages (the dispatch's and the subcontract task's PQ-send bills, the task's PQ-send, material and material-back bills)
        MnfSelfMadeSelfQCBill = 4700,
        GenPQSendBill = 4701,
        生产任务转委外明细 = 4702,
        生产任务转生产领料 = 4703,
        生产任务转生产退料 = 4704,
        #region 业务草稿批量过账（PassVchBatch）所列的单据
        /// <summary>
        /// 资金单据：明细表 MoneyBill，项目按 ATypeID 取 (numbers not shown by the project)
        /// </summary>
        PClassMoveBill = 4800,
        /// <summary>
        /// 资金单据：明细表 Bill_MoneyBill (numbers not shown by the project)
        /// </summary>
        ReceiveSub = 4801,
        /// <summary>
        /// 资金单据：明细表 Bill_MoneyBill (numbers not shown by the project)
        /// </summary>
        ReceiveAdjust = 4802,
        /// <summary>
        /// 资金单据：明细表 Bill_MoneyBill (numbers not shown by the project)
        /// </summary>
        PayAdjust = 4803,
        /// <summary>
        /// 资金单据：明细表 Bill_MoneyBill (numbers not shown by the project)
        /// </summary>
        AccountSet = 4804,
        /// <summary>
        /// 结转单：查重单据编号时红字单据也算在内 (numbers not shown by the project)
        /// </summary>
        Schedule_Carry_Over = 4805,
        /// <summary>
        /// 客户预存款变动单：提示类单据，批量过账仍走过账存储过程 (numbers not shown by the project)
        /// </summary>
        BusinessCustomerDepositChange = 4806,
        /// <summary>
        /// 过账后记商品记录、做买卖调价追踪的采购类单据；指定批次核算时须选批次 (numbers not shown by the project)
        /// </summary>
        BusinessBuyPacket = 4807,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        BusinessPacketBack = 4808,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        BusinessRetailBack = 4809,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        BusinessRetailExchange = 4810,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        BusinessRetailPeservation = 4811,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        BusinessSalePeservation = 4812,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        StayWellBill = 4813,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        TransferGoodsAccount = 4814,
        /// <summary>
        /// 过账后做买卖调价追踪的单据 (numbers not shown by the project)
        /// </summary>
        TransferGoodsOrderAccount = 4815,
        /// <summary>
        /// 启用禁用：批量过账不查其过账权限 (numbers not shown by the project)
        /// </summary>
        启用禁用 = 4816,
        // numbers not shown by the project: the bills whose posting right the batch posting looks up (PassVchBatch.GetBillLimit)
        质量反馈单 = 4817,
        订货会确认单 = 4818,
        入仓单_进货完成 = 4819,
        采购费结算单 = 4820,
        叫货单 = 4821,
        配货单 = 4822,
        现销单非税率 = 4823,
        批发单非税率 = 4824,
        批发出货单 = 4825,
        批发零售退货单 = 4826,
        调价单_M = 4827,
        配货单_M = 4828,
        负账单 = 4829,
        调拨退货单_出货经理 = 4830,
        调拨退货单_进货店 = 4831,
        调拨费结算单 = 4832,
        耗用单 = 4833,
        要货单 = 4834,
        出仓单 = 4835,
        配送中心零售单 = 4836,
        配送中心零售退货单 = 4837,
        配送中心叫货单 = 4838,
        配送中心批发单 = 4839,
        配送中心批发退货单 = 4840,
        配送中心批发出货单 = 4841,
        配送中心批发零售退货单 = 4842,
        配送中心出货单 = 4843,
        销售开单 = 4844,
        组装单_M = 4845,
        拆卸单_M = 4846,
        库存调整单 = 4847,
        新进货单 = 4848,
        新采购退货单 = 4849,
        会员卡消费 = 4850,
        新批发退货单 = 4851,
        新批发零售退货单 = 4852,
        会员发卡 = 4853,
        新零售单 = 4854,
        新零售退货单 = 4855,
        新批发出货单 = 4856,
        新批发单不含税 = 4857,
        出仓自动生成采购订单 = 4858,
        出仓生成新配货单 = 4859,
        出仓生成新调拨单 = 4860,
        采购计划单 = 4861,
        总部配送调拨单 = 4862,
        WMS采购订单 = 4863,
        WMS送货订单 = 4864,
        WMS销售订单 = 4865,
        门店调拨出货单 = 4866,
        门店调拨进货单 = 4867,
        门店零售单 = 4868,
        门店零售退货单 = 4869,
        门店出仓单 = 4870,
        门店入仓单 = 4871,
        批发退货订单 = 4872,
        采购退货订单 = 4873,
        配送中心调拨单 = 4874,
        批发退货单 = 4875,
        加工收货单 = 4876,
        加工结算单 = 4877,
        外发结算单 = 4878,
        加工调整单 = 4879,
        外发调整单 = 4880,
        #endregion
        /// <summary>
        /// 进货估价补开票 (numbers not shown by the project)
        /// </summary>
        BUY_APPRAISAL_INVOICE_VCHTYPE = 4420,
        /// <summary>
        /// 赠品补开单 (numbers not shown by the project)
        /// </summary>
        SALE_SEND_INVOICE_VCHTYPE = 4421,
        /// <summary>
        /// 固定资产折旧单, beside the asset add and reduce bills (numbers not shown by the project)
        /// </summary>
        FIXED_DEPRECIATION_ASSET_VCHTYPE = 4422,
    }
}
