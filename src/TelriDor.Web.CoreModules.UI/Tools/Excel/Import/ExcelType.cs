/*
 * Enumerates the Excel import templates and bill types, each with an explicit integer value. The
 * 1000–1012 block holds archive and opening-balance templates, all labelled with EnumDescription,
 * while bill types use lower numbers and mostly have no label. Because every value is explicit,
 * declaration order never affects the numbers, and the declared order is not numeric order.
 * Changing a value changes which member an integer cast to ExcelType resolves to.
 * ConfigInfo.SetBillType reads these members to choose a unit field.
 */
using Galbenia.Web.Ajax;
using TelriDor;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// 整个管理系统里面的Excel模板，包括商品，物料，基础资料等等
    /// </summary>
    [WebType]
    public enum ExcelType
    {
        /// <summary>
        /// Each label in this block names its import template, for example the product archive
        /// template for Ptype.
        /// </summary>
        [EnumDescription("商品档案导入模板")]
        Ptype = 1000,
        [EnumDescription("会员卡模板")]
        MembershipCard = 1001,
        [EnumDescription("供货商档案导入模板")]
        Btype_Suppliers = 1002,
        [EnumDescription("客户档案导入模板")]
        Btype_Customers = 1003,
        /// <summary>
        /// ConfigInfo puts IniStock in the purchase group, so it uses the buy unit.
        /// </summary>
        [EnumDescription("库存期初导入模板")]
        IniStock = 1004,
        [EnumDescription("价格跟踪导入模板")]
        PriceTrack = 1005,
        [EnumDescription("地区档案导入模板")]
        Area = 1006,
        [EnumDescription("仓库档案导入模板")]
        Stock = 1007,
        [EnumDescription("货位档案导入模板")]
        Cargo = 1008,
        [EnumDescription("职员档案导入模板")]
        Employee = 1009,
        [EnumDescription("部门档案导入模板")]
        Department = 1010,
        /// <summary>
        /// IniSubcontractMaterial uses the sale unit in ConfigInfo, unlike IniStock and
        /// IniWorkShop, which use the buy unit.
        /// </summary>
        [EnumDescription("委外加工物料期初导入模板")]
        IniSubcontractMaterial =1011,
        [EnumDescription("车间期初导入模板")]
        IniWorkShop = 1012,
        /// <summary>
        /// 组装拆卸
        /// </summary>
        [EnumDescription("组装拆卸模板导入模板")]
        PacketModel =127,

        /// <summary>
        /// Members from here on are bill types; only a few carry an EnumDescription, so most have
        /// no label in this enum.
        /// </summary>
        CASH_EXPENSE_VCHTYPE = 35,
        LEND_SALE_VCHTYPE = 89,
        BORROW_BUY_VCHTYPE = 73,
        SEND_GOODS_VCHTYPE = 119,
        GET_GOODS_VCHTYPE = 120,
        MONEY_REDUCE_VCHTYPE = 130,
        MONEY_ADD_VCHTYPE = 131,
        GET_TO_INIT_VCHTYPE = 132,
        EXPENSE_TO_INIT_VCHTYPE = 133,
        GET_MONEY_VCHTYPE = 117,   // 收款单
        SEND_MONEY_VCHTYPE = 118,  // 付款单
        COUNT_VCHTYPE = 125,     //计数器导入模板
        GUESTSALEBACK_VCHTYPE = 302,//客户退货单模板
        GUESTGET_VCHTYPE = 303,//客户收货单导入模板
        GUESTPAY_VCHTYPE = 304,//客户付款单导入模板
        /// <summary>
        /// This label names the opening-balance unsettled sales outbound template; ConfigInfo puts
        /// this member in the sale-unit group.
        /// </summary>
        [EnumDescription("期初未结算销售出库单导入模板")]
        SALE_VCHTYPE = 11, // 销售单
        GATHERING_VCHTYPE = 4, // 收款单
        EXPENSE_HAPPEN_VCHTYPE = 5, // 费用发生单
        BUYBACK_VCHTYPE = 6, // 采购退货单
        LOSE_VCHTYPE = 9, // 报损单
        EXPENSE_ALLOCATE_VCHTYPE = 10, // 费用分摊单
        GET_VCHTYPE = 14, // 补货单
        PACKET_VCHTYPE = 16, // 组装单
        ALLOT_VCHTYPE = 17, // 调拨单
        PRICE_ALLOT_VCHTYPE = 21, // 调价单
        POS_ALLOTAPPLY_VCHTYPE = 22, // 门店调货申请单
        BUY_VCHTYPE = 34, // 采购单
        EXPENSE_VCHTYPE = 36, // 费用开支单
        SALEBACK_VCHTYPE = 45, // 销售退货单
        CHANGE_PRICE_VCHTYPE = 57, // 变价单
        PAYMENT_VCHTYPE = 66, // 付款单
        BORROW_VCHTYPE = 71, // 借入单
        BORROWBACK_VCHTYPE = 72, // 归还借入单
        MONEY_CHANGE_VCHTYPE = 77, // 现金调拨单
        FIXED_DEPRECIATION_VCHTYPE = 78, // 固定资产折旧单
        FIXED_BUY_VCHTYPE = 84, // 购入固定资产单
        FIXED_SALE_VCHTYPE = 85, // 出售固定资产单
        LEND_VCHTYPE = 87, // 借出单
        LENDBACK_VCHTYPE = 88, // 归还借出单
        OTHER_INCOME_VCHTYPE = 93, // 其它收入单
        /// <summary>
        /// GETMONEY_REDUCE_VCHTYPE and GETMONEY_ADD_VCHTYPE share one label, so the label alone
        /// cannot tell them apart; the same holds for the two payables members at 128 and 129.
        /// </summary>
        [EnumDescription("期初应收款导入模板")]
        GETMONEY_REDUCE_VCHTYPE = 115, // 应收冲减单
        [EnumDescription("期初应收款导入模板")]
        GETMONEY_ADD_VCHTYPE = 116, // 应收增加单
        /// <summary>
        /// GIVEME_VCHTYPE (126) is in ConfigInfo's purchase group, while GIVE_VCHTYPE (139) is in
        /// the sale group.
        /// </summary>
        GIVEME_VCHTYPE = 126, // 补款单
        [EnumDescription("期初应付款导入模板")]
        PUTMONEY_ADD_VCHTYPE = 128, // 应付增加单
        [EnumDescription("期初应付款导入模板")]
        PUTMONEY_REDUCE_VCHTYPE = 129, // 应付冲减单
        GIVE_VCHTYPE = 139, // 赠品单
        COMMISSION_SALE_SEND_VCHTYPE = 140, // 销售委托发送单
        COMMISSION_SALE_GATHERING_VCHTYPE = 141, // 销售委托收款单
        COMMISSION_SALE_BACK_VCHTYPE = 142, // 销售委托服务退货单
        COMMISSION_SALE_CHANGE_PRICE_VCHTYPE = 143, // 销售委托变价单
        COMMISSION_BUY_SEND_VCHTYPE = 144, // 采购委托发送单
        COMMISSION_BUY_GATHERING_VCHTYPE = 145, // 采购委托收款单
        COMMISSION_BUY_BACK_VCHTYPE = 146, // 采购委托服务退货单
        COMMISSION_BUY_CHANGE_PRICE_VCHTYPE = 147, // 采购委托变价单
        ADVANTAGE_VCHTYPE = 148, // 厂家优惠单
        PRICEPROTECT_VCHTYPE = 149, // 价保单
        ADVANTAGE_GET_VCHTYPE = 150, // 厂家优惠收款
        PRICEPROTECT_GET_VCHTYPE = 151, // 价保收款
        GOOGSLOCAL_IN_VCHTYPE = 152, // 赠品转入
        GOOGSLOCAL_OUT_VCHTYPE = 153, // 赠品长领
        GOOGSLOCAL_CHANGE_VCHTYPE = 154, // 赠品调整
        GOOGS_EXCHANGE_VCHTYPE = 155, // 赠品折现
        GOODS_REPAIR_ENGAGE_VCHTYPE = 156, // 送修发货
        GOODS_REPAIR_DEAL_VCHTYPE = 157, // 修好收货
        EXPENSE_CASH_VCHTYPE = 158, // 费用还现
        ACCOUNT_CREDENCE_VCHTYPE = 159, // 收付凭证
        SALEGOODS_EXCHANGE_VCHTYPE = 160, // 销售换货
        BUYGOODS_EXCHANGE_VCHTYPE = 161, // 采购换货
        INVOICE_SALE_VCHTYPE = 162, // 销项发票
        INVOICE_BUY_VCHTYPE = 163, // 进项发票
        TC_RULE_VCHTYPE = 164, // 提成方案
        WX_JIEJIAN_VCHTYPE = 165, // 维修添加配件
        WX_SELF_VCHTYPE = 166, // 维修自修
        WX_GETBACK_VCHTYPE = 167, // 维修回收
        WX_REPLACE_VCHTYPE = 168, // 维修替换
        WX_SEND_VCHTYPE = 169, // 维修光仓送修
        WX_SENDBACK_VCHTYPE = 170, // 维修光仓送修回迁
        WX_CALL_VCHTYPE = 171, // 维修光仓叫修
        WX_GOTO_VCHTYPE = 172, // 维修光仓到店
        WX_IN_VCHTYPE = 173, // 维修送修入库
        WX_OUT_VCHTYPE = 174, // 维修送修出库
        WX_MOVE_VCHTYPE = 175, // 维修清场转出
        QP_REPAIR_MEAL_VCHTYPE = 176, // 维修套餐单
        QP_WX_EVALUATION_VCHTYPE = 177, // 维修估价单
        QP_WX_QUICKREPAIR_VCHTYPE = 178, // 维修快修单
        QP_WX_WASH_VCHTYPE = 179, // 维修洗车单
        QP_WX_RECYCLE_VCHTYPE = 180, // 维修回收单
        QP_VIP_CZMONEY_VCHTYPE = 181, // 会员充值单
        QP_VIP_WASHTIME_VCHTYPE = 182, // 洗车次数调整单
        QP_CENTCHANGE_VCHTYPE = 183, // 积分兑换单
        PRICERESPONSE_VCHTYPE= 184,//零售报价单
        PRICEQUERY_VCHTYPE= 185,//询价单
        QP_INSURANCEBILL_VCHTYPE= 186,//预约单
        STYPE_ALLOTOUT_VCHTYPE = 187, // 门店调拨出库单
        STYPE_ALLOTIN_VCHTYPE = 188, // 门店调拨入库单
        /// <summary>
        /// The advance-receipt and advance-payment bills carry opening-balance template labels.
        /// </summary>
        [EnumDescription("期初预收导入模板")]
        PREGATHER_VCHTYPE = 189, // 预收单
        [EnumDescription("期初预付导入模板")]
        PREPAY_VCHTYPE = 190, // 预付单
        QP_PICKING_VCHTYPE = 191,//维修领料单导入模板
        QP_BACKINGOUT_VCHTYPE = 192,//维修退料单导入模板
        QP_REPAIRTOOLSIN_VCHTYPE = 193,//维修工具入库导入模板
        QP_REPAIRTOOLSOUT_VCHTYPE = 194,//维修工具出库导入模板
        QP_RECEPTIONREG_VCHTYPE = 195,//顾问接待导入模板
        QP_SUCCOR_VCHTYPE = 196,//求助
        QP_PICKINGBACK_VCHTYPE=197,//维修领料返还单
        QP_REPAIRTALKBACK_VCHTYPE=198,//维修畅谈返还单
        QP_ThreePacketsBill_VCHTYPE=200,//三包鉴定单
        OTHERINBILLL_VCHTYPE = 201,//其他入库单
        OTHEROUTBILL_VCHTYPE = 202,//其他出库单
        SERIALEDIVILL_VCHTYPE = 203,//序列号编辑单
        BUYREQUESTBILL_VCHTYPE = 204,//采购申请单
        BUYSHAREFEEBILL_VCHTYPE = 205,//采购分摊单
        SALESHAREFEEBILL_VCHTYPE = 206,//销售分摊单
        QP_INVOICE_SALE_VCHTYPE = 207,//汽服发生费用单
        CARUSE_ENROL_VCHTYPE = 208,//车辆动作单
        CAR_EXPENSE_VCHTYPE =209,//车辆费用单

        /// <summary>
        /// Values 210 to 217 continue the numeric sequence; 307 follows, so declaration order
        /// departs from numeric order here.
        /// </summary>
        VoucherBill_PassVch = 210, // 传递凭证
        PriceBaseData_VCHTYPE=211,//价格体系基础数据导入
        FIXED_ADD_VCHTYPE = 212, // 固定资产增值单
        FIXED_REDUCE_VCHTYPE = 213,
        DEP_VCHTYPE = 214,
        RetailBackBill=215,//零售退货单
        PromoRuleBill = 216,  //促销规则导入模板
        COMPLEX_PRICERULE = 217, //复合进销规则导入模板
      
        /// <summary>
        /// 307 is declared before 300–306, which appear further down.
        /// </summary>
        FIXED_CHECK=307,//固定资产清查单导入模板

        VoucherCommonlyBill_PassVch = 308, // 暂估结算
        COMMISSIONPLANSETTING = 309,//个人提成达成率导入
        CAPITAL_TRANSFER = 310, // 资金划转

        NEW_TC_BILL_VCHTYPE = 311, // 新提成方案
        QP_VIP_PLADDMONEY_VCHTYPE = 312,//维修卡结转存

        /// <summary>
        /// These 300–306 members fill the values skipped above; SALEORDER and RETAILSALE are in
        /// ConfigInfo's sale group, BUYORDER in the purchase group and StockCheck in the stock
        /// group.
        /// </summary>
        SALEORDER_VCHTYPE = 300, // 销售订购单
        BUYORDER_VCHTYPE = 301, // 采购订制单
        RETAILSALE_VCHTYPE = 305,   //零售出库单
        StockCheck_VCHTYPE = 306,
        APPRAISAL_VCHTYPE = 400, // 验货单
        APPRAISAL_BACK_VCHTYPE = 401,// 验货退回单
        SEND_VCHTYPE = 402, // 发货单
        SEND_BACK_VCHTYPE = 403, // 发货退回单
        BUY_RECEIPT_VCHTYPE = 404, // 访问进货单
        SALE_RECEIPT_VCHTYPE = 405,// 访问出货单
        /// <summary>
        /// 450 is declared between 405 and 410, another place where declaration order differs from
        /// numeric order.
        /// </summary>
        WLCancelAfterVerification = 450,
        FIXED_CHANGE_VCHTYPE =410,//固定资产变更单
        FIXED_SPLITE_VCHTYPE = 411,//固定资产拆分单
        ONSHELVESBILL_VCHTYPE = 412,   //上架单
        PICKBILL_VCHTYPE = 413,   //拣货单
        TRANSPORTBILL_VCHTYPE = 414,   //运输单
        TRANSPORTSHAREFEEBILL_VCHTYPE = 415,   //运输分摊单
        /// <summary>
        /// In ConfigInfo the three limit-storage query members map, in order, to the buy, sale and
        /// stock units.
        /// </summary>
        LIMIT_STORAGE_STOCKINBILL_QUERY = 418,   //限额入库单
        LIMIT_STORAGE_STOCKOUTBILL_QUERY=419,//限额出库单
        LIMIT_STORAGE_ALLOTBILL_QUERY=420,//限额调拨单
        LIMIT_INI_ENTITYSTOCKOUT = 421,   //限额期初实体库锁定库存出库导入模板
        LIMIT_INI_ENTITYPUTINSTORAGE = 422,   //限额期初实体库锁定库存入库导入模板模板

        /// <summary>
        /// 406 fills a gap in the 400s but is declared after 422.
        /// </summary>
        COMBINATION_TEMPLATE = 406, //组合新增
        /// <summary>
        /// The three combination import members use 313, 12 and 46, and all three fall in
        /// ConfigInfo's sale-unit group.
        /// </summary>
        COMBINATION_ORDERBILL_VCHTYPE = 313, //组合订购导入模板
        COMBINATION_SALEBILL_VCHTYPE = 12, //组合销售导入模板
        COMBINATION_SALEBACKBILL_VCHTYPE = 46, //组合销退导入模板
    }
}
