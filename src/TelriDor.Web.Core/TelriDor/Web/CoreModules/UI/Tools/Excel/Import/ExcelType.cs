/*
 * Gives every Excel import template and bill type its own int code in a single enum, so both kinds
 * share one value space and no two members share a value. Template members carry an
 * EnumDescription label, while plain bill codes mostly have none. Detail-template codes are built
 * from their bill code as code * 10000 + 1, or code * 1000 + 1 for the two task bills, which puts
 * them far above the base codes. Members are not declared in numeric order, and some refer to
 * codes declared further down.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import {
    [WebType]
    public enum ExcelType {
        /// <summary>
        /// This is the multi-row template; its single-row counterpart PtypeOther sits at 1100,
        /// outside the 1000-1016 run.
        /// </summary>
        [EnumDescription("商品档案导入模板(多行)")] Ptype = 1000,

        [EnumDescription("商品档案导入模板(单行)")] PtypeOther = 1100,

        [EnumDescription("会员卡模板")] MembershipCard = 1001,

        [EnumDescription("供货商档案导入模板")] Btype_Suppliers = 1002,

        [EnumDescription("客户档案导入模板")] Btype_Customers = 1003,
        [EnumDescription("库存期初导入模板")] IniStock = 1004,
        [EnumDescription("价格跟踪导入模板")] PriceTrack = 1005,
        /// <summary>
        /// Shares its description text with PriceTrack, so only the value 10051 tells the two
        /// apart.
        /// </summary>
        [EnumDescription("价格跟踪导入模板")] SubcontractPriceTrack = 10051,
        [EnumDescription("地区档案导入模板")] Area = 1006,
        [EnumDescription("仓库档案导入模板")] Stock = 1007,
        [EnumDescription("货位档案导入模板")] Cargo = 1008,
        [EnumDescription("职员档案导入模板")] Employee = 1009,
        [EnumDescription("部门档案导入模板")] Department = 1010,
        /// <summary>委外加工物料期初</summary>
        [EnumDescription("委外加工物料期初导入模板")] IniSubcontractMaterial = 1011,
        [EnumDescription("车间期初导入模板")] IniWorkShop = 1012,
        [EnumDescription("标准BOM导入模板")] StandaradBom = 1013,
        [EnumDescription("车间档案导入模板")] WorkShop = 1014,
        [EnumDescription("商品多编码导入模板")] PtypeUserCode = 1015,
        [EnumDescription("往来单位品牌折扣导入模板")] BtypeBrandDiscount = 1016,
        /// <summary>
        /// Basic-info templates continue at 1050-1053 after the 1000-1016 run, which leaves
        /// 1017-1037 to the whole-bill templates below.
        /// </summary>
        [EnumDescription("费用档案导入模板")] FeeItemmodel = 1050,
        [EnumDescription("收入档案导入模板")] GainItemModel = 1051,
        [EnumDescription("账户档案导入模板")] AccountItemModel = 1052,
        [EnumDescription("生产类别档案导入模板")] ProductItemModel = 1053,
        /// <summary>
        /// Uses 127, which lies among the small bill codes rather than the 10xx template range; no
        /// bill code here takes 127.
        /// </summary>
        [EnumDescription("组装拆卸模板导入模板")] PacketModel = 127,
        /// <summary>
        /// Whole-bill templates run from 1017 to 1037 without gaps.
        /// </summary>
        [EnumDescription("销售订单整单导入模板")] WholeSaleSheet = 1017,
        [EnumDescription("采购订单整单导入模板")] WholeBuySheet = 1018,
        [EnumDescription("采购入库单整单导入模板")] WholeINDataSheet = 1019,
        [EnumDescription("销售出库单整单导入模板")] WholeOUTDataSheet = 1020,
        [EnumDescription("物价信息导入模板")] PmPriceInfo = 1021,
        [EnumDescription("收款单整单导入模板")] WholeGatherSheet = 1022,
        [EnumDescription("付款单整单导入模板")] WholePayDataSheet = 1023,
        [EnumDescription("其他入库单整单导入模板")] WholeOtherInDataSheet = 1024,
        [EnumDescription("其他出库单整单导入模板")] WholeOtherOutDataSheet = 1025,
        [EnumDescription("询价单整单导入模板")] WholeAskPriceSheet = 1026,
        [EnumDescription("报价单整单导入模板")] WholePriceResponseSheet = 1027,
        [EnumDescription("请购单整单导入模板")] WholeBuyRequestSheet = 1028,
        [EnumDescription("同价调拨单整单导入模板")] WholeAllotSheet = 1029,
        [EnumDescription("变价调拨单整单导入模板")] WholeAllotPriceSheet = 1030,
        [EnumDescription("采购退货单整单导入模板")] WholeBuyBackSheet = 1031,
        [EnumDescription("销售退货单整单导入模板")] WholeSaleBackSheet = 1032,
        [EnumDescription("组装拆卸单整单导入模板")] WholePacketSheet = 1033,
        [EnumDescription("费用单整单导入模板")] WholeExpenseBillSheet = 1034,
        [EnumDescription("生产任务单整单导入模板")] WholeSelfMadeTaskSheet = 1035,
        [EnumDescription("委外加工任务单整单导入模板")] WholeSubcontractTaskSheet = 1036,
        [EnumDescription("委外加工费用单整单导入模板")] WholeSubcontractExpenseBillSheet = 1037,

        /// <summary>
        /// Second group of basic-info templates, numbered 2001 to 2015.
        /// </summary>
        [EnumDescription("商品品牌导入模板")] PtypeBrand = 2001,
        [EnumDescription("项目导入模板")] Ac_ItemModel = 2002,
        [EnumDescription("币种导入模板")] Ac_CurrentModel = 2003,
        [EnumDescription("商品类别导入模板")] PtypeCategoryModel = 2004,
        [EnumDescription("商品计量单位导入模板")] PtypeUnitModel = 2005,
        [EnumDescription("常用摘要导入模板")] CommentModel = 2006,

        [EnumDescription("常用说明导入模板")] ExplainModel = 2007,
        [EnumDescription("常用自定义导入模板")] DefineModel = 2008,
        [EnumDescription("库存上下限报警设置导入模板")] LimitWarnModel = 2009,
        [EnumDescription("工作组档案导入模板")] WorkGroupModel = 2010,
        [EnumDescription("设备档案导入模板")] EquipmentModel = 2011,
        [EnumDescription("工序档案导入模板")] ProcedureModel = 2012,
        [EnumDescription("工序流程设置导入模板")] ProcedureFlowMode = 2013,
        [EnumDescription("质检方案导入模板")] QcOptionMode = 2014,
        [EnumDescription("质检项目导入模板")] QcItemModel = 2015,


        /// <summary>
        /// Bill type codes start here; most carry no EnumDescription, so only the described ones
        /// have a template label.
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
        GET_MONEY_VCHTYPE = 117,
        SEND_MONEY_VCHTYPE = 118,
        COUNT_VCHTYPE = 125,
        GUESTSALEBACK_VCHTYPE = 302,
        GUESTGET_VCHTYPE = 303,
        GUESTPAY_VCHTYPE = 304,
        GATHERING_VCHTYPE = 4,
        EXPENSE_HAPPEN_VCHTYPE = 5,
        BUYBACK_VCHTYPE = 6,
        LOSE_VCHTYPE = 9,
        EXPENSE_ALLOCATE_VCHTYPE = 10,
        [EnumDescription("期初未结算销售出库单导入模板")] SALE_VCHTYPE = 11,
        /// <summary>
        /// The detail code is derived from the bill code: 11 * 10000 + 1 = 110001.
        /// </summary>
        [EnumDescription("销售出库单明细导入模板")] SALE_VCHTYPE_DETAIL = SALE_VCHTYPE * 10000 + 1,
        GET_VCHTYPE = 14,


        PACKET_VCHTYPE = 16,
        /// <summary>
        /// 16 * 10000 + 1 = 160001; the detail is declared right after its bill code.
        /// </summary>
        [EnumDescription("组装拆卸明细导入模板")] PACKET_VCHTYPE_DETAIL = PACKET_VCHTYPE * 10000 + 1,


        ALLOT_VCHTYPE = 17,
        [EnumDescription("同价调拨单明细导入模板")] ALLOT_VCHTYPE_DETAIL = ALLOT_VCHTYPE * 10000 + 1,

        PRICE_ALLOT_VCHTYPE = 21,
        [EnumDescription("变价调拨单明细导入模板")] PRICE_ALLOT_VCHTYPE_DETAIL = PRICE_ALLOT_VCHTYPE * 10000 + 1,

        POS_ALLOTAPPLY_VCHTYPE = 22,

        BUY_VCHTYPE = 34,
        [EnumDescription("采购入库单明细导入模板")] BUY_VCHTYPE_DETAIL = BUY_VCHTYPE * 10000 + 1,

        /// <summary>
        /// Built from BUYBACK_VCHTYPE (6), giving 60001.
        /// </summary>
        [EnumDescription("采购退货单明细导入模板")] BUYBACK_VCHTYPE_DETAIL = BUYBACK_VCHTYPE * 10000 + 1,

        /// <summary>
        /// Refers to SALEBACK_VCHTYPE, which is declared further down as 45. C# enum members may
        /// refer to later members, so this gives 450001.
        /// </summary>
        [EnumDescription("销售退货单明细导入模板")] SALEBACK_VCHTYPE_DETAIL = SALEBACK_VCHTYPE * 10000 + 1,
        EXPENSE_VCHTYPE = 36,



        /// <summary>
        /// Changing 45 also changes SALEBACK_VCHTYPE_DETAIL above.
        /// </summary>
        SALEBACK_VCHTYPE = 45,
        CHANGE_PRICE_VCHTYPE = 57,
        /// <summary>
        /// 57 * 10000 + 1 = 570001.
        /// </summary>
        [EnumDescription("成本调价单明细导入模板")] CHANGE_PRICE_VCHTYPE_DETAIL = CHANGE_PRICE_VCHTYPE * 10000 + 1,
        SELFMADE_TASKBILL_VCHTYPE = 701,
        /// <summary>
        /// Unlike most detail codes, this one multiplies by 1000: 701 * 1000 + 1 = 701001.
        /// </summary>
        [EnumDescription("生产任务单明细导入模板")] SELFMADE_TASKBILL_VCHTYPE_DETAIL = SELFMADE_TASKBILL_VCHTYPE * 1000 + 1,
        SUBCONTRACT_TASKBILL_VCHTYPE = 801,
        /// <summary>
        /// Uses the same * 1000 pattern: 801 * 1000 + 1 = 801001.
        /// </summary>
        [EnumDescription("委外加工任务单明细导入模板")] SUBCONTRACT_TASKBILL_VCHTYPE_DETAIL = SUBCONTRACT_TASKBILL_VCHTYPE * 1000 + 1,
        /// <summary>
        /// The check templates 710 and 808 have descriptions but no derived detail code; their own
        /// value is the template code.
        /// </summary>
        [EnumDescription("车间盘点单明细导入模板")] SelfMadeCheck_VCHTYPE = 710,
        [EnumDescription("委外盘点单明细导入模板")] SubContractCheck_VCHTYPE = 808,



        PAYMENT_VCHTYPE = 66,
        BORROW_VCHTYPE = 71,
        BORROWBACK_VCHTYPE = 72,
        MONEY_CHANGE_VCHTYPE = 77,
        FIXED_DEPRECIATION_VCHTYPE = 78,
        FIXED_BUY_VCHTYPE = 84,
        FIXED_SALE_VCHTYPE = 85,
        LEND_VCHTYPE = 87,
        LENDBACK_VCHTYPE = 88,
        OTHER_INCOME_VCHTYPE = 93,

        /// <summary>
        /// GETMONEY_REDUCE and GETMONEY_ADD carry the same description text, as do PUTMONEY_ADD and
        /// PUTMONEY_REDUCE below. The description alone therefore does not identify one member.
        /// </summary>
        [EnumDescription("期初应收款导入模板")]
        GETMONEY_REDUCE_VCHTYPE = 115,
        [EnumDescription("期初应收款导入模板")]
        GETMONEY_ADD_VCHTYPE = 116,
        GIVEME_VCHTYPE = 126,
        [EnumDescription("期初应付款导入模板")]
        PUTMONEY_ADD_VCHTYPE = 128,
        [EnumDescription("期初应付款导入模板")]
        PUTMONEY_REDUCE_VCHTYPE = 129,
        GIVE_VCHTYPE = 139,

        COMMISSION_SALE_SEND_VCHTYPE = 140,
        COMMISSION_SALE_GATHERING_VCHTYPE = 141,
        COMMISSION_SALE_BACK_VCHTYPE = 142,
        COMMISSION_SALE_CHANGE_PRICE_VCHTYPE = 143,
        COMMISSION_BUY_SEND_VCHTYPE = 144,
        COMMISSION_BUY_GATHERING_VCHTYPE = 145,
        COMMISSION_BUY_BACK_VCHTYPE = 146,
        COMMISSION_BUY_CHANGE_PRICE_VCHTYPE = 147,

        ADVANTAGE_VCHTYPE = 148,
        PRICEPROTECT_VCHTYPE = 149,
        ADVANTAGE_GET_VCHTYPE = 150,

        SALEORDER_VCHTYPE = 300,
        /// <summary>
        /// 300 * 10000 + 1 = 3000001.
        /// </summary>
        [EnumDescription("销售订单明细导入模板")] SALEORDER_VCHTYPE_DETAIL = SALEORDER_VCHTYPE * 10000 + 1,

        /// <summary>
        /// Refers to PRICERESPONSE_VCHTYPE (184), which is declared later, giving 1840001.
        /// </summary>
        [EnumDescription("报价单明细导入模板")] PRICERESPONSE_VCHTYPE_DETAIL = PRICERESPONSE_VCHTYPE * 10000 + 1,
        /// <summary>
        /// Named ASKPRICE but built from PRICEQUERY_VCHTYPE (185), giving 1850001.
        /// </summary>
        [EnumDescription("询价单明细导入模板")] ASKPRICE_VCHTYPE_DETAIL = PRICEQUERY_VCHTYPE * 10000 + 1,
        /// <summary>
        /// Built from BUYREQUESTBILL_VCHTYPE (204), giving 2040001.
        /// </summary>
        [EnumDescription("请购单明细导入模板")] BUYREQUEST_VCHTYPE_DETAIL = BUYREQUESTBILL_VCHTYPE * 10000 + 1,

        BUYORDER_VCHTYPE = 301,
        /// <summary>
        /// 301 * 10000 + 1 = 3010001, the largest derived code here, which still fits easily in
        /// int.
        /// </summary>
        [EnumDescription("采购订单明细导入模板")] BUYORDER_VCHTYPE_DETAIL = BUYORDER_VCHTYPE * 10000 + 1,

        RETAILSALE_VCHTYPE = 305,
        /// <summary>
        /// Has a description but no derived detail; 306 itself is the template code.
        /// </summary>
        [EnumDescription("盘点单明细导入模板")] StockCheck_VCHTYPE = 306,

        PRICEPROTECT_GET_VCHTYPE = 151,

        GOOGSLOCAL_IN_VCHTYPE = 152,
        GOOGSLOCAL_OUT_VCHTYPE = 153,
        GOOGSLOCAL_CHANGE_VCHTYPE = 154,
        GOOGS_EXCHANGE_VCHTYPE = 155,
        GOODS_REPAIR_ENGAGE_VCHTYPE = 156,
        GOODS_REPAIR_DEAL_VCHTYPE = 157,
        EXPENSE_CASH_VCHTYPE = 158,
        ACCOUNT_CREDENCE_VCHTYPE = 159,
        SALEGOODS_EXCHANGE_VCHTYPE = 160,
        BUYGOODS_EXCHANGE_VCHTYPE = 161,

        INVOICE_SALE_VCHTYPE = 162,
        INVOICE_BUY_VCHTYPE = 163,

        TC_RULE_VCHTYPE = 164,

        WX_JIEJIAN_VCHTYPE = 165,
        WX_SELF_VCHTYPE = 166,
        WX_GETBACK_VCHTYPE = 167,
        WX_REPLACE_VCHTYPE = 168,
        WX_SEND_VCHTYPE = 169,
        WX_SENDBACK_VCHTYPE = 170,
        WX_CALL_VCHTYPE = 171,
        WX_GOTO_VCHTYPE = 172,
        WX_IN_VCHTYPE = 173,
        WX_OUT_VCHTYPE = 174,
        WX_MOVE_VCHTYPE = 175,
        QP_REPAIR_MEAL_VCHTYPE = 176,
        QP_WX_EVALUATION_VCHTYPE = 177,
        QP_WX_QUICKREPAIR_VCHTYPE = 178,
        QP_WX_WASH_VCHTYPE = 179,
        QP_WX_RECYCLE_VCHTYPE = 180,
        QP_VIP_CZMONEY_VCHTYPE = 181,
        QP_VIP_WASHTIME_VCHTYPE = 182,
        QP_CENTCHANGE_VCHTYPE = 183,
        /// <summary>
        /// Changing 184 or 185 shifts PRICERESPONSE_VCHTYPE_DETAIL or ASKPRICE_VCHTYPE_DETAIL along
        /// with it.
        /// </summary>
        PRICERESPONSE_VCHTYPE = 184,
        PRICEQUERY_VCHTYPE = 185,
        QP_INSURANCEBILL_VCHTYPE = 186,
        STYPE_ALLOTOUT_VCHTYPE = 187,
        STYPE_ALLOTIN_VCHTYPE = 188,

        [EnumDescription("期初预收导入模板")] PREGATHER_VCHTYPE = 189,
        [EnumDescription("期初预付导入模板")] PREPAY_VCHTYPE = 190,
        QP_PICKING_VCHTYPE = 191,
        QP_BACKINGOUT_VCHTYPE = 192,
        QP_REPAIRTOOLSIN_VCHTYPE = 193,
        QP_REPAIRTOOLSOUT_VCHTYPE = 194,
        QP_RECEPTIONREG_VCHTYPE = 195,
        QP_SUCCOR_VCHTYPE = 196,
        QP_PICKINGBACK_VCHTYPE = 197,
        QP_REPAIRTALKBACK_VCHTYPE = 198,
        QP_ThreePacketsBill_VCHTYPE = 200,
        /// <summary>
        /// 201 and 202 serve directly as template codes, with no derived detail.
        /// </summary>
        [EnumDescription("其他入库单明细导入模板")] OTHERINBILLL_VCHTYPE = 201,
        [EnumDescription("其他出库单明细导入模板")] OTHEROUTBILL_VCHTYPE = 202,
        SERIALEDIVILL_VCHTYPE = 203,
        /// <summary>
        /// Also the base for BUYREQUEST_VCHTYPE_DETAIL (2040001).
        /// </summary>
        BUYREQUESTBILL_VCHTYPE = 204,
        BUYSHAREFEEBILL_VCHTYPE = 205,
        SALESHAREFEEBILL_VCHTYPE = 206,
        QP_INVOICE_SALE_VCHTYPE = 207,
        CARUSE_ENROL_VCHTYPE = 208,
        CAR_EXPENSE_VCHTYPE = 209,

        VoucherBill_PassVch = 210,
        PriceBaseData_VCHTYPE = 211,
        FIXED_ADD_VCHTYPE = 212,
        FIXED_REDUCE_VCHTYPE = 213,
        DEP_VCHTYPE = 214,
        RetailBackBill = 215,
        PromoRuleBill = 216,
        COMPLEX_PRICERULE = 217,
        /// <summary>
        /// From here on, values jump between ranges, for example 307 after 217 and 450 before 410;
        /// any new value must differ from every member above.
        /// </summary>
        FIXED_CHECK = 307,
        VoucherCommonlyBill_PassVch = 308,
        COMMISSIONPLANSETTING = 309,
        CAPITAL_TRANSFER = 310,
        NEW_TC_BILL_VCHTYPE = 311,
        QP_VIP_PLADDMONEY_VCHTYPE = 312,
        APPRAISAL_VCHTYPE = 400,
        APPRAISAL_BACK_VCHTYPE = 401,
        SEND_VCHTYPE = 402,
        SEND_BACK_VCHTYPE = 403,
        BUY_RECEIPT_VCHTYPE = 404,
        SALE_RECEIPT_VCHTYPE = 405,
        WLCancelAfterVerification = 450,
        FIXED_CHANGE_VCHTYPE = 410,
        FIXED_SPLITE_VCHTYPE = 411,
        ONSHELVESBILL_VCHTYPE = 412,
        PICKBILL_VCHTYPE = 413,
        TRANSPORTBILL_VCHTYPE = 414,
        TRANSPORTSHAREFEEBILL_VCHTYPE = 415,
        LIMIT_STORAGE_STOCKINBILL_QUERY = 418,
        LIMIT_STORAGE_STOCKOUTBILL_QUERY = 419,
        LIMIT_STORAGE_ALLOTBILL_QUERY = 420,
        LIMIT_INI_ENTITYSTOCKOUT = 421,
        LIMIT_INI_ENTITYPUTINSTORAGE = 422,
        COMBINATION_TEMPLATE = 406,
        COMBINATION_ORDERBILL_VCHTYPE = 313,
        /// <summary>
        /// 12 and 46 sit next to SALE_VCHTYPE (11) and SALEBACK_VCHTYPE (45) in value, but not in
        /// declaration order.
        /// </summary>
        COMBINATION_SALEBILL_VCHTYPE = 12,
        COMBINATION_SALEBACKBILL_VCHTYPE = 46,
        // numbers not shown by the project
        InvoiceBill = 3250,
        SaleBusDeficitBill = 3251,
        PQC_TrialQARequestBill = 3252,
        SA_PriceAgreementBill = 3253,
        CheckBackBill = 3254,
        QC_InspectionBill = 3255,
        PIBill = 3256,
        SIBill = 3257,
        ESD = 3258,
        AndAskPackage = 3259,
        /// <summary>
        /// Chinese identifiers are legal C# names, and code must spell them exactly to refer to
        /// them.
        /// </summary>
        线上发货退货订单 = 3260,
        线上采购退货订单 = 3261,
        质检报告单 = 3262,
        订单盘点处理 = 3263,
        采购计划订单 = 3264,
        调拨建议订单 = 3265,
        BillFkdVipCashWith = 3266,
        BillSkdVipCashWith = 3267,
        VIPDETAILCOLLECTION = 3268,
        VIPDETAILPAYMENT = 3269,
    }
}
