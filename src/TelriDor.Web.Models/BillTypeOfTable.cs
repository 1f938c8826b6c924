/*
 * Keeps a read-only catalogue that maps each integer bill type to its storage tables, module,
 * passSortID value, display name and code config string, and exposes each field as an extension
 * method on BillType. The static constructor fills the catalogue once: every registration goes
 * through one of two add overloads, then addCacheBillType, which packs the values into a
 * HashObject with lowercase keys and stores it under the bill type. The getters all go through
 * getValue, which looks up the entry and reads one key. A bill type that was never registered
 * gives 0 for the int getters and null for the string getters instead of throwing.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Concurrent;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据类型对应表单的关系表
    /// </summary>
    public static class BillTypeOfTable
    {
        /// <summary>
        /// Runs once, before the first call to any getter, so every lookup sees the finished
        /// catalogue. Registrations run in source order, which matters because a repeated key keeps
        /// its first entry.
        /// </summary>
        static BillTypeOfTable()
        {
            // Must come before the first add call: the field is declared at the bottom without an
            // initializer, so TryAdd in addCacheBillType would otherwise run against null.
            data = new ConcurrentDictionary<int, IHashObject>();
            #region 销售模块
            //销售发票
            add((int)BillType.INVOICE_SALE_VCHTYPE, -1, (int)BillModuleType.BM_ARAP, "Bill_InvoiceIndex", "Bill_InvoiceBill", "Bill_Invoice_PType", "Bill_InvoiceIndex_UserDefine", "Bill_InvoiceBill_UserDefine", "", "销售发票", "|E|B1|D|P|");
            #endregion
            #region 采购模块
            //采购发票
            add((int)BillType.INVOICE_BUY_VCHTYPE, -1, (int)BillModuleType.BM_ARAP, "Bill_InvoiceIndex", "Bill_InvoiceBill", "Bill_Invoice_PType", "Bill_InvoiceIndex_UserDefine", "Bill_InvoiceBill_UserDefine", "", "采购发票", "|E|B1|D|P|");
            #endregion
            #region 成本费用
            //入库费用分摊单
            add((int)BillType.BUYSHAREFEEBILL_VCHTYPE, -1, (int)BillModuleType.BM_Fund, "Bill_SharedFeeIndex", "Bill_SharedFeeBill", "Bill_SharedSourceBill", "Bill_SharedFeeIndex_UserDefine", "Bill_SharedBill_UserDefine", "", "入库费用分摊单", "|E|");
            //出库费用分摊单
            add((int)BillType.SALESHAREFEEBILL_VCHTYPE, -1, (int)BillModuleType.BM_Fund, "Bill_SharedFeeIndex", "Bill_SharedFeeBill", "Bill_SharedSourceBill", "Bill_SharedFeeIndex_UserDefine", "Bill_SharedBill_UserDefine", "", "出库费用分摊单", "|E|");
            #endregion
            #region 品质管理
            //采购送检单
            add((int)BillType.BUY_PQSENDBILL_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_BuyPQIndex", "Bill_BuyPQSendBill", "Bill_BuyPQIndex_UserDefine", "Bill_BuyPQBill_UserDefine", "", "采购送检单", "|E|B2|D|P|");
            //采购质检单
            add((int)BillType.BUY_QCBILL_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_BuyPQIndex", "Bill_BuyQCBill", "Bill_BuyQCFailBill", "Bill_BuyPQIndex_UserDefine", "Bill_BuyQCBill_UserDefine", "", "采购质检单", "|E|B2|D|P|");
            //采购拒收单
            add((int)BillType.BUY_REJECTBILL_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_BuyPQIndex", "Bill_BuyQCRejectBill", "Bill_BuyPQIndex_UserDefine", "Bill_BuyPQBill_UserDefine", "", "采购拒收单", "|E|B2|D|P|");
            //生产送检单
            add((int)BillType.SELFMADE_PQSENDBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadePQIndex", "Bill_SelfMadePQSendBill", "Bill_SelfMadePQIndex_UserDefine", "Bill_SelfmadePQBill_UserDefine", "", "生产送检单", "|S|E|W|D|P|");
            //生产质检单
            add((int)BillType.SELFMADE_QCBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadePQIndex", "Bill_SelfMadeQCBill", "Bill_SelfMadeQCFailBill", "Bill_SelfMadePQIndex_UserDefine", "Bill_SelfMadeQCBill_UserDefine", "", "生产质检单", "|S|E|W|D|P|");
            //生产质检退回单
            add((int)BillType.SELFMADE_REJECTBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadePQIndex", "Bill_SelfMadeQCRejectBill", "Bill_SelfMadePQIndex_UserDefine", "Bill_SelfmadePQBill_UserDefine", "", "生产质检退回单", "|S|E|W|D|P|");
            //委外加工送检单
            add((int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractPQIndex", "Bill_SubcontractPQSendBill", "Bill_SubcontractPQIndex_UserDefine", "Bill_SubcontractPQBill_UserDefine", "", "委外加工送检单", "|S|E|B2|D|P|");
            //委外加工质检单
            add((int)BillType.SUBCONTRACT_QCBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractPQIndex", "Bill_SubcontractQCBill", "Bill_SubcontractQCFailBill", "Bill_SubcontractPQIndex_UserDefine", "Bill_SubcontractQCBill_UserDefine", "", "委外加工质检单", "|S|E|B2|D|P|");
            //委外加工质检退回单
            add((int)BillType.SUBCONTRACT_REJECTBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractPQIndex", "Bill_SubcontractQCRejectBill", "Bill_SubcontractPQIndex_UserDefine", "Bill_SubcontractPQBill_UserDefine", "", "委外加工质检退回单", "|S|E|B2|D|P|");
            #endregion
            #region 资金管理
            //转款单
            add((int)BillType.MONEY_CHANGE_VCHTYPE, 712, (int)BillModuleType.BM_Fund, "Bill_FundIndex", "Bill_MoveMoneyBill", "Bill_FundIndex_UserDefine", "Bill_MoveMoneyBill_UserDefine", "", "转款单", "|A|E|");
            #endregion
            #region 门店零售
            //零售单
            add((int)BillType.RETAILSALE_VCHTYPE, 402, (int)BillModuleType.BM_Sale, "Bill_RetailIndex", "Bill_RetailBill", "Bill_RetailIndex_UserDefine", "Bill_RetailBill_UserDefine", "Bill_RetailBill_Serial", "零售单", "|A|B1|E|K|P|");
            //零售退货单
            add((int)BillType.RetailBackBill, 104, (int)BillModuleType.BM_Sale, "Bill_RetailIndex", "Bill_RetailBackBill", "Bill_RetailIndex_UserDefine", "Bill_RetailBackBill_UserDefine", "Bill_RetailBackBill_Serial", "零售退货单", "|A|B2|E|P|");
            #endregion
            #region 进销存
            //销售订单
            add((int)BillType.SALEORDER_VCHTYPE, -1, (int)BillModuleType.BM_Sale, "Bill_OrderIndex", "Bill_OrderBill", "Bill_OrderIndex_UserDefine", "Bill_OrderBill_UserDefine", "", "销售订单", "|B1|E|K|P|");
            //销售出库单
            add((int)BillType.SALE_VCHTYPE, 403, (int)BillModuleType.BM_Sale, "Bill_SaleIndex", "Bill_SaleBill", "Bill_SaleIndex_UserDefine", "Bill_SaleBill_UserDefine", "Bill_SaleBill_Serial", "销售出库单", "|A|B1|E|K|P|");
            //销售退货单
            add((int)BillType.SALEBACK_VCHTYPE, 105, (int)BillModuleType.BM_Sale, "Bill_SaleIndex", "Bill_SaleBackBill", "Bill_SaleIndex_UserDefine", "Bill_SaleBackBill_UserDefine", "Bill_SaleBackBill_Serial", "销售退货单", "|A|B1|E|K|P|");
            //销售换货单
            add((int)BillType.SALEGOODS_EXCHANGE_VCHTYPE, 602, (int)BillModuleType.BM_Sale, "Bill_SaleIndex", "Bill_SaleGoodsExchangeBill", "Bill_SaleIndex_UserDefine", "Bill_SaleGoodsExchangeBill_UserDefine", "Bill_SaleGoodsExchangeBill_Serial", "销售换货单", "|A|B1|E|KIn|KOut|P|");
            //采购订单
            add((int)BillType.BUYORDER_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_OrderIndex", "Bill_OrderBill", "Bill_OrderIndex_UserDefine", "Bill_OrderBill_UserDefine", "", "采购订单", "|B2|E|K|P|");
            //采购入库单
            add((int)BillType.BUY_VCHTYPE, 101, (int)BillModuleType.BM_Buy, "Bill_BuyIndex", "Bill_BuyBill", "Bill_BuyIndex_UserDefine", "Bill_BuyBill_UserDefine", "Bill_BuyBill_Serial", "采购入库单", "|A|B2|E|K|P|");
            //采购退货单
            add((int)BillType.BUYBACK_VCHTYPE, 401, (int)BillModuleType.BM_Buy, "Bill_BuyIndex", "Bill_BuyBackBill", "Bill_BuyIndex_UserDefine", "Bill_BuyBackBill_UserDefine", "Bill_BuyBackBill_Serial", "采购退货单", "|A|B2|E|K|P|");
            //采购换货单
            add((int)BillType.BUYGOODS_EXCHANGE_VCHTYPE, 601, (int)BillModuleType.BM_Buy, "Bill_BuyIndex", "Bill_BuyGoodsExchangeBill", "Bill_BuyIndex_UserDefine", "Bill_BuyGoodsExchangeBill_UserDefine", "Bill_BuyGoodsExchangeBill_Serial", "采购换货单", "|A|B2|E|KIn|KOut|P|");
            //同价调拨单
            add((int)BillType.ALLOT_VCHTYPE, 501, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_MoveBill", "Bill_StockIndex_UserDefine", "Bill_MoveBill_UserDefine", "Bill_MoveBill_Serial", "同价调拨单", "|E|KOut|KIn|P|");
            //变价调拨单
            add((int)BillType.PRICE_ALLOT_VCHTYPE, 502, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_MovebjBill", "Bill_StockIndex_UserDefine", "Bill_MovebjBill_UserDefine", "Bill_MoveBjBill_Serial", "变价调拨单", "|E|KOut|KIn|P|");
            //其他入库单
            add((int)BillType.OTHERINBILLL_VCHTYPE, 102, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_OtherInOutBill", "Bill_StockIndex_UserDefine", "Bill_OtherInOutBill_UserDefine", "Bill_OtherInOutBill_Serial", "其他入库单", "|B2|E|K|P|");
            //其他出库单
            add((int)BillType.OTHEROUTBILL_VCHTYPE, 404, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_OtherInOutBill", "Bill_StockIndex_UserDefine", "Bill_OtherInOutBill_UserDefine", "Bill_OtherInOutBill_Serial", "其他出库单", "|B1|E|K|P|");
            //盘点单
            add((int)BillType.StockCheck_VCHTYPE, -1, (int)BillModuleType.BM_Stock, "Bill_StockCheckIndex", "Bill_StockCheck", "Bill_StockCheckIndex_UserDefine", "Bill_StockCheck_UserDefine", "Bill_StockCheck_Serial", "盘点单", "|E|K|P|");
            //报损单
            add((int)BillType.LOSE_VCHTYPE, 405, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_LoseBill", "Bill_StockIndex_UserDefine", "Bill_LoseBill_UserDefine", "Bill_LoseBill_Serial", "报损单", "|E|K|P|");
            //报溢单
            add((int)BillType.GET_VCHTYPE, 103, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_OverFlowBill", "Bill_StockIndex_UserDefine", "Bill_OverFlowBill_UserDefine", "Bill_overflowBill_Serial", "报溢单", "|E|K|P|");
            //调拨申请单
            add((int)BillType.ALLOT_APPLY_VCHTYPE, -1, (int)BillModuleType.BM_Stock, "Bill_AllotRequestIndex", "Bill_AllotRequestBill", "Bill_AllotRequestIndex_UserDefine", "Bill_AllotRequestBill_UserDefine", "", "调拨申请单", "|E|KOut|KIn|P|");
            //调拨退回单
            add((int)BillType.ALLOT_BACK_VCHTYPE, 106, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_AllotBackBill", "", "", "Bill_AllotBackBill_Serial", "调拨退回单", "");
            //组装单
            add((int)BillType.PACKET_VCHTYPE, 603, (int)BillModuleType.BM_Stock, "Bill_StockIndex", "Bill_PacketBill", "Bill_StockIndex_UserDefine", "Bill_PacketBill_UserDefine", "Bill_PacketBill_Serial", "组装拆卸单", "|E|KOut|KIn|P|");
            #endregion
            #region 应收应付、资金管理、项目凭证

            // The four receivable/payable adjustments (this line through 159) register identical
            // table names. GetIndexTable and GetDetailTable therefore cannot tell them apart; only
            // the bill type key, the name and the passSortID (701 to 704) differ.
            add((int)BillType.GETMONEY_ADD_VCHTYPE, 701, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_AddebtBill", "Bill_ARAPIndex_UserDefine", "Bill_AddebtBill_UserDefine", "", "应收增加单", "|E|");
            // Same tables as the line above. GetPassSortID returns 702 here and 701 there, so
            // callers that need to tell the two apart use the bill type or this value, not the
            // table names.
            add((int)BillType.GETMONEY_REDUCE_VCHTYPE, 702, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_AddebtBill", "Bill_ARAPIndex_UserDefine", "Bill_AddebtBill_UserDefine", "", "应收减少单", "|E|");

            // Same pattern for the payable side: 703 is stored for the increase and 704 for the
            // decrease, with Bill_ARAPIndex and Bill_AddebtBill shared again.
            add((int)BillType.PUTMONEY_ADD_VCHTYPE, 703, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_AddebtBill", "Bill_ARAPIndex_UserDefine", "Bill_AddebtBill_UserDefine", "", "应付增加单", "|E|");
            // Last of the four entries that reuse Bill_AddebtBill and its user-defined tables.
            // None of them passes a serial table, so GetSerialDetailTable returns the empty string
            // for each.
            add((int)BillType.PUTMONEY_REDUCE_VCHTYPE, 704, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_AddebtBill", "Bill_ARAPIndex_UserDefine", "Bill_AddebtBill_UserDefine", "", "应付减少单", "|E|");

            // These processing-fee entries (730 and 731) also reuse the Bill_AddebtBill tables and
            // the same "|E|" code config, so they differ from the earlier adjustments only in name
            // and stored number.
            add((int)BillType.PROCESSINGFEE_ADD_VCHTYPE, 730, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_AddebtBill", "Bill_ARAPIndex_UserDefine", "Bill_AddebtBill_UserDefine", "", "期初应付加工费增加单", "|E|");
            // Paired with the line above. Both are 10-argument calls, so no detailtable2 key is
            // stored for either.
            add((int)BillType.PROCESSINGFEE_REDUCE_VCHTYPE, 731, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_AddebtBill", "Bill_ARAPIndex_UserDefine", "Bill_AddebtBill_UserDefine", "", "期初应付加工费减少单", "|E|");

            // The advance receipt and advance payment bills share Bill_PreBill but carry different
            // code configs. The receipt has "|B1|E|P|" and the payment (next line) has "|B2|E|P|";
            // the strings are stored verbatim and not parsed here.
            add((int)BillType.PREGATHER_VCHTYPE, 705, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_PreBill", "Bill_ARAPIndex_UserDefine", "Bill_PreBill_UserDefine", "", "预收款单", "|B1|E|P|");
            // Shares every table with the line above. Only the name, the passSortID (706 versus
            // 705) and the code config differ.
            add((int)BillType.PREPAY_VCHTYPE, 706, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_PreBill", "Bill_ARAPIndex_UserDefine", "Bill_PreBill_UserDefine", "", "预付款单", "|B2|E|P|");

            // Receipt and payment (next line) each have their own detail table, Bill_GatheringBill
            // and Bill_PayBill, under the shared Bill_ARAPIndex. Both have code config
            // "|B1|B2|E|".
            add((int)BillType.GATHERING_VCHTYPE, 707, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_GatheringBill", "Bill_ARAPIndex_UserDefine", "Bill_GatheringBill_UserDefine", "", "收款单", "|B1|B2|E|");
            // The payment bill's entry. Its code config matches the receipt's exactly, so
            // GetCodeConfig alone cannot tell the two apart.
            add((int)BillType.PAYMENT_VCHTYPE, 708, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_PayBill", "Bill_ARAPIndex_UserDefine", "Bill_PayBill_UserDefine", "", "付款单", "|B1|B2|E|");

            // Registered with an empty code config. GetCodeConfig returns "" for it, which is
            // different from the null returned for a bill type that is not in the catalogue.
            add((int)BillType.WLCancelAfterVerification, 709, (int)BillModuleType.BM_ARAP, "Bill_ARAPIndex", "Bill_ChargeOffBill", "Bill_ARAPIndex_UserDefine", "Bill_ChargeOffBill_UserDefine", "", "往来核销单", "");

            add((int)BillType.EXPENSE_VCHTYPE, 710, (int)BillModuleType.BM_Fund, "Bill_FundIndex", "Bill_MoneyBill", "Bill_FundIndex_UserDefine", "Bill_MoneyBill_UserDefine", "", "费用单", "|A|B1|B2|E|");
            // Uses Bill_FeeIndex and Bill_FeeIndex_UserDefine instead of the Bill_FundIndex pair
            // used by the neighbouring fund entries. It still shares the Bill_MoneyBill detail
            // table with them.
            add((int)BillType.EXPENSE_CASH_VCHTYPE, 711, (int)BillModuleType.BM_Fund, "Bill_FeeIndex", "Bill_MoneyBill", "Bill_FeeIndex_UserDefine", "Bill_MoneyBill_UserDefine", "", "现金费用单", "|A|E|");

            add((int)BillType.OTHER_INCOME_VCHTYPE, 713, (int)BillModuleType.BM_Fund, "Bill_FundIndex", "Bill_MoneyBill", "Bill_FundIndex_UserDefine", "Bill_MoneyBill_UserDefine", "", "其他收入单", "|A|B1|B2|E|");

            // The only entry in this fund section that passes a serial table
            // (Bill_AdPriceBill_Serial). Its code config "|E|K|P|" matches the stock bills rather
            // than the other fund bills.
            add((int)BillType.CHANGE_PRICE_VCHTYPE, 714, (int)BillModuleType.BM_Fund, "Bill_AdjustPriceIndex", "Bill_AdPriceBill", "Bill_AdjustPriceIndex_UserDefine", "Bill_AdPriceBill_UserDefine", "Bill_AdPriceBill_Serial", "成本调价单", "|E|K|P|");
            // Registered with its own index and detail tables and code config "|A|E|"; like most
            // fund entries it passes no serial table.
            add((int)BillType.ACCOUNT_CREDENCE_VCHTYPE, 715, (int)BillModuleType.BM_Fund, "Bill_CredenceIndex", "Bill_AccountCredence", "Bill_CredenceIndex_UserDefine", "Bill_AccountCredence_UserDefine", "", "项目凭证", "|A|E|");

            #endregion
            #region 会员管理
            //储值充值单
            add((int)BillType.QP_VIP_CZMONEY_VCHTYPE, 716, (int)BillModuleType.BM_VIP, "Bill_VIPChargeIndex", "Bill_VipChargeBill", "Bill_VIPChargeIndex_UserDefine", "Bill_VipChargeBill_UserDefine", "", "会员储值充值单", "|E|");
            //批量机会员储值充值单
            add((int)BillType.QP_VIP_PLADDMONEY_VCHTYPE, 717, (int)BillModuleType.BM_VIP, "Bill_VIPChargeIndex", "Bill_VipChargeBill", "Bill_VIPChargeIndex_UserDefine", "Bill_VipChargeBill_UserDefine", "", "会员批量储值充值单", "|E|");
            //积分兑换单
            add((int)BillType.QP_CENTCHANGE_VCHTYPE, 406, (int)BillModuleType.BM_VIP, "Bill_VipPointExchangeIndex", "Bill_VipPointExchangeBill", "Bill_VipPointExchangeIndex_UserDefine", "Bill_VipPointExchangeBill_UserDefine", "Bill_VipPointExchangeBill_Serial", "积分兑换单", "|B1|E|K|P|");
            //会员调整单
            add((int)BillType.VIP_XFTZ_VCHTYPE, -1, (int)BillModuleType.BM_VIP, "", "Bill_VIPAdjustBill", "", "", "", "消费调整单", "");
            // This entry and the one above it pass an empty index table, empty user-defined tables
            // and an empty code config, and share Bill_VIPAdjustBill. GetIndexTable returns "" for
            // both, and -1 is stored as their passSortID.
            add((int)BillType.VIP_JFTZ_BILL, -1, (int)BillModuleType.BM_VIP, "", "Bill_VIPAdjustBill", "", "", "", "积分调整单", "");

            #endregion
            #region 采购管理
            //请购单
            add((int)BillType.BUYREQUESTBILL_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_RequestIndex", "Bill_BuyRequestBill", "Bill_RequestIndex_UserDefine", "Bill_BuyRequestBill_UserDefine", "", "请购单", "|E|P|");
            //询价单
            add((int)BillType.PRICEQUERY_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_AskResponsePriceIndex", "Bill_AskPriceBill", "Bill_AskResponsePriceIndex_UserDefine", "Bill_AskPriceBill_UserDefine", "", "询价单", "|B2|E|P|");
            //报价单
            add((int)BillType.PRICERESPONSE_VCHTYPE, -1, (int)BillModuleType.BM_Sale, "Bill_AskResponsePriceIndex", "Bill_PriceResponseBill", "Bill_AskResponsePriceIndex_UserDefine", "Bill_PriceResponseBill_UserDefine", "", "报价单", "|B1|E|P|");
            #endregion
            #region 生产管理
            //生产计划
            add((int)BillType.SELFMADE_PLAYBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeOrderIndex", "Bill_SelfMadePlanBill", "Bill_SelfMadeOrderIndex_UserDefine", "Bill_SelfMadePlanBill_UserDefine", "", "生产计划", "|S|W|E|D|P|");
            //生产任务
            add((int)BillType.SELFMADE_TASKBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeOrderIndex", "Bill_SelfMadeTaskBill", "Bill_SelfMadeTaskBill_Product", "Bill_SelfMadeOrderIndex_UserDefine", "Bill_SelfMadeTaskBill_UserDefine", "", "生产任务", "|S|E|D|W|");
            //MRP运算
            add((int)BillType.MRP_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_MRPIndex", "", "", "", "", "", "MRP运算", "|S|");
            //领料单
            add((int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, 201, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeIndex", "Bill_SelfMadeMaterialBill", "Bill_SelfMadeMaterialBill_Product", "Bill_SelfMadeIndex_UserDefine", "Bill_SelfMadeMaterialBill_UserDefine", "Bill_SelfMadeMaterialBill_Serial", "领料单", "|S|KOut|WIn|E|D|");
            //退料单
            add((int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE, 202, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeIndex", "Bill_SelfMadeMaterialBackBill", "Bill_SelfMadeMaterialBackBill_Product", "Bill_SelfMadeIndex_UserDefine", "Bill_SelfMadeMaterialBackBill_UserDefine", "Bill_SelfMadeMaterialBackBill_Serial", "退料单", "|S|KIn|WOut|E|D|");
            //派工单
            add((int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE, 205, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeDispatchIndex", "Bill_SelfMadeDispatchBill", "Bill_SelfMadeDispatchBill_ProcedureFlow", "Bill_SelfMadeDispatchIndex_UserDefine", "Bill_SelfMadeDispatchBill_UserDefine", "", "派工单", "|S|E|D|W|");
            //工序交接单
            add((int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, 206, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeHandOverIndex", "Bill_SelfMadeHandOverBill", "Bill_SelfMadeHandOverIndex_UserDefine", "Bill_SelfMadeHandOverBill_UserDefine", "", "工序交接单", "|S|E|D|W|");
            //完工验收单
            add((int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE, 203, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeIndex", "Bill_SelfMadeReceiveBill", "Bill_SelfMadeReceiveBill_Product", "Bill_SelfMadeIndex_UserDefine", "Bill_SelfMadeReceiveBill_UserDefine", "Bill_SelfMadeReceiveBill_Serial", "完工验收单", "|S|KIn|E|D|WIn|");
            //工票表
            add((int)BillType.SELFMADE_TICKET_VCHTYPE, 207, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeTicketIndex", "Bill_SelfMadeTicketBill", "Bill_SelfMadeTicketIndex_UserDefine", "Bill_SelfMadeTicketBill_UserDefine", "", "工票", "|S|E|D|");
            //生产费用分摊单
            add((int)BillType.SELFMADE_SHAREFEEBILL_VCHTYPE, 204, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeShareFeeIndex", "Bill_SelfMadeFeeBill", "Bill_SelfMadeShareFeeBill", "Bill_SelfMadeShareFeeIndex_UserDefine", "Bill_SelfMadeShareFeeBill_UserDefine", "", "生产费用分摊单", "|S|E|D|");
            //生产盘点单
            add((int)BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE, 208, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeStockCheckIndex", "Bill_SelfMadeStockCheckBill", "Bill_SelfMadeStockCheckIndex_UserDefine", "Bill_SelfMadeStockCheckBill_UserDefine", "Bill_SelfMadeStockCheckBill_Serial", "车间库存盘点", "|S|E|W|");
            //生产报损单
            add((int)BillType.SELFMADE_LOSS_VCHTYPE, 209, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeStockIndex", "Bill_SelfMadeLossBill", "Bill_SelfMadeStockIndex_UserDefine", "Bill_SelfMadeLossBill_UserDefine", "Bill_SelfMadeLossBill_Serial", "车间报损单", "|S|E|D|WOut|");
            //生产报溢单
            add((int)BillType.SELFMADE_OVERFLOW_VCHTYPE, 210, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadeStockIndex", "Bill_SelfMadeOverFlowBill", "Bill_SelfMadeStockIndex_UserDefine", "Bill_SelfMadeOverFlowBill_UserDefine", "Bill_SelfMadeOverFlowBill_Serial", "车间报溢单", "|S|E|D|WIn|");
            #endregion
            #region 委外加工
            //委外加工计划
            add((int)BillType.SUBCONTRACT_PLAYBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractOrderIndex", "Bill_SubcontractPlanBill", "Bill_SubcontractOrderIndex_UserDefine", "Bill_SubcontractPlanBill_UserDefine", "", "委外加工计划", "|S|B2|E|D|P|DealB|");
            //委外加工任务
            add((int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractOrderIndex", "Bill_SubcontractTaskBill", "Bill_SubcontractTaskBill_Product", "Bill_SubcontractOrderIndex_UserDefine", "Bill_SubcontractTaskBill_UserDefine", "", "委外加工任务", "|S|E|D|DealB|");
            //委外加工发料单
            add((int)BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE, 301, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractIndex", "Bill_SubcontractMaterialBill", "Bill_SubcontractMaterialBill_Product", "Bill_SubcontractIndex_UserDefine", "Bill_SubcontractMaterialBill_UserDefine", "Bill_SubcontractMaterialBill_Serial", "委外加工发料单", "|S|B2|E|D|KOut|DealB|");
            //委外加工退料单
            add((int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE, 302, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractIndex", "Bill_SubcontractMaterialBackBill", "Bill_SubcontractMaterialBackBill_Product", "Bill_SubcontractIndex_UserDefine", "Bill_SubcontractMaterialBackBill_UserDefine", "Bill_SubcontractMaterialBackBill_Serial", "委外加工退料单", "|S|B2|E|D|KIn|DealB|");
            //委外加工费用单
            add((int)BillType.SUBCONTRACT_FEEBILL_VCHTYPE, 305, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractShareFeeIndex", "Bill_Subcontract_ProcessingFeeBill", "Bill_SubcontractShareFeeIndex_UserDefine", "Bill_Subcontract_ProcessingFeeBill_UserDefine", "", "委外加工费用单", "|S|B2|E|D|DealB|");
            //委外加工报损单
            add((int)BillType.SUBCONTRACT_LOSS_VCHTYPE, 308, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractStockIndex", "Bill_SubcontractLossBill", "Bill_SubcontractStockIndex_UserDefine", "Bill_SubcontractLossBill_UserDefine", "Bill_SubcontractLossBill_Serial", "委外加工报损单", "|S|E|D|DealB|");
            //委外完工验收单
            add((int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE, 303, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractIndex", "Bill_SubcontractReceiveBill", "Bill_SubcontractReceiveBill_Product", "Bill_SubcontractIndex_UserDefine", "Bill_SubcontractReceiveBill_UserDefine", "Bill_SubcontractReceiveBill_Serial", "委外完工验收单", "|S|B2|E|D|KIn|DealB|");
            //委外完工退货单
            add((int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE, 304, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractIndex", "Bill_SubcontractBackBill", "Bill_SubcontractBackBill_Product", "Bill_SubcontractIndex_UserDefine", "Bill_SubcontractBackBill_UserDefine", "Bill_SubcontractBackBill_Serial", "委外完工退货单", "|S|B2|E|D|KOut|DealB|");
            //委外费用分摊单
            add((int)BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE, 306, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractShareFeeIndex", "Bill_SubcontractFeeBill", "Bill_SubcontractShareFeeBill", "Bill_SubcontractShareFeeIndex_UserDefine", "Bill_SubcontractShareFeeBill_UserDefine", "", "委外费用分摊单", "|S|E|D|");
            //委外库存盘点
            add((int)BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE, 307, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractStockCheckIndex", "Bill_SubcontractStockCheckBill", "Bill_SubcontractStockCheckIndex_UserDefine", "Bill_SubcontractStockCheckBill_UserDefine", "Bill_SubcontractStockCheckBill_Serial", "委外库存盘点", "|S|E|DealB|");
            //委外加工报溢单
            add((int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE, 309, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractStockIndex", "Bill_SubcontractOverFlowBill", "Bill_SubcontractStockIndex_UserDefine", "Bill_SubcontractOverFlowBill_UserDefine", "Bill_SubcontractOverFlowBill_Serial", "委外加工报溢单", "|S|E|D|DealB|");
            #endregion
            #region 其他表的模板（数据来源，都不是这个bill_type）

            // Runs last inside the static constructor, so its entries can only add new keys. If
            // one of them repeated an earlier bill type, TryAdd would keep the earlier entry.
            addOtherBillType();
            #endregion
        }
        /// <summary>
        /// Registers template and quality-report entries that are not bill types of their own
        /// tables. The first uses the literal key 127 rather than a BillType member, so it is only
        /// found by a BillType value that converts to 127. All four store -1 as passSortID.
        /// </summary>
        private static void addOtherBillType()
        {
            //组装拆卸模板
            add(127, -1, (int)BillModuleType.BM_Stock, "PacketModel_Index", "packetModel_detail", "", "", "", "", "组装拆卸模板", "");

            //采购质检报告
            add((int)BillType.BUY_QCItemsBILL_VCHTYPE, -1, (int)BillModuleType.BM_Buy, "Bill_BuyPQIndex", "Bill_BuyQCItemsBill", "Bill_BuyPQIndex_UserDefine", "Bill_BuyQCBill_UserDefine", "", "采购质检报告", "|E|D|");

            //生产质检报告
            add((int)BillType.SELFMADE_QCITEMSBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SelfMadePQIndex", "Bill_SelfMadeQCItemsBill", "Bill_SelfMadePQIndex_UserDefine", "Bill_SelfMadeQCBill_UserDefine", "", "生产质检报告", "|E|D|");

            //委外质检报告
            add((int)BillType.SUBCONTRACT_QCITEMSBILL_VCHTYPE, -1, (int)BillModuleType.BM_SelfMade, "Bill_SubcontractPQIndex", "Bill_SubcontractQCItemsBill", "Bill_SubcontractPQIndex_UserDefine", "Bill_SubcontractQCBill_UserDefine", "", "委外质检报告", "|E|D|");

        }
        /// <summary>
        /// 添加缓存数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="passSortID">红冲单据类型</param>
        /// <param name="billModule">功能模块</param>
        /// <param name="indexTable">主表</param>
        /// <param name="detailTable">明细表</param>
        /// <param name="userDefineIndexTable">自定义字段主表</param>
        /// <param name="userDefineDetailTable">自定义字段明细表</param>
        /// <param name="serialDetailTable">序列号表</param>
        /// <param name="billName">单据名称</param>
        /// <param name="codeConfig">编码流水字段</param>
        private static void add(int billtype, int passSortID, int billModule, string indexTable, string detailTable, string userDefineIndexTable, string userDefineDetailTable, string serialDetailTable, string billName, string codeConfig)
        {
            // A 10-argument call binds here and an 11-argument call binds to the next overload.
            // This one passes string.Empty as detailTable2, so no detailtable2 key is stored for
            // it. In 11-argument calls, the third table name is the second detail table, for
            // example "Bill_Invoice_PType" for the sales invoice.
            add(billtype, passSortID, billModule, indexTable, detailTable, string.Empty, userDefineIndexTable, userDefineDetailTable, serialDetailTable, billName, codeConfig);
        }
        /// <summary>
        /// 添加缓存数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="passSortID">红冲单据类型</param>
        /// <param name="billModule">功能模块</param>
        /// <param name="indexTable">主表</param>
        /// <param name="detailTable">明细表</param>
        /// <param name="userDefineIndexTable">自定义字段主表</param>
        /// <param name="userDefineDetailTable">自定义字段明细表</param>
        /// <param name="serialDetailTable">序列号表</param>
        /// <param name="billName">单据名称</param>
        /// <param name="codeConfig">编码流水字段</param>
        private static void add(int billtype, int passSortID, int billModule, string indexTable, string detailTable, string detailTable2, string userDefineIndexTable, string userDefineDetailTable, string serialDetailTable, string billName, string codeConfig)
        {
            // Forwards every argument unchanged; all registrations from either overload end in
            // addCacheBillType.
            addCacheBillType(billtype, passSortID, billModule, indexTable, detailTable, detailTable2, userDefineIndexTable, userDefineDetailTable, serialDetailTable, billName, codeConfig);
        }
        /// <summary>
        /// 添加缓存数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="passSortID">红冲单据类型</param>
        /// <param name="billModule">功能模块</param>
        /// <param name="indexTable">主表</param>
        /// <param name="detailTable">明细表</param>
        /// <param name="userDefineIndexTable">自定义字段主表</param>
        /// <param name="userDefineDetailTable">自定义字段明细表</param>
        /// <param name="serialDetailTable">序列号表</param>
        /// <param name="billName">单据名称</param>
        /// <param name="codeConfig">编码流水字段</param>
        private static void addCacheBillType(int billtype, int passSortID, int billModule, string indexTable, string detailTable, string detailTable2, string userDefineIndexTable, string userDefineDetailTable, string serialDetailTable, string billName, string codeConfig)
        {
            // A new HashObject is made for each registration, so entries share no state. All keys
            // are written in lowercase because getValue lowercases the key it is asked for.
            IHashObject server = new HashObject();
            // The module is stored as the int cast of BillModuleType, and GetBillModule returns
            // that int.
            server["billmodule"] = billModule;
            // The value -1 is stored as given. GetPassSortID returns it, so a registered -1 can be
            // told apart from the 0 that getValue returns for an unregistered type.
            server["passsortid"] = passSortID;
            server["indextable"] = indexTable;
            server["detailtable"] = detailTable;
            // Unlike the other fields, this one is stored only when non-blank. Empty table names
            // elsewhere are kept as "", but an entry without a second detail table has no
            // detailtable2 key at all.
            if (!string.IsNullOrWhiteSpace(detailTable2))
            {
                server["detailtable2"] = detailTable2;
            }
            // Stored even when empty (the allot back bill passes ""), so the getter returns ""
            // rather than falling through to a default.
            server["userdefineindextable"] = userDefineIndexTable;
            server["userdefinedetailtable"] = userDefineDetailTable;
            // Entries without serial numbers pass "", for example the sales order.
            // GetSerialDetailTable then returns the empty string.
            server["serialdetailtable"] = serialDetailTable;
            server["billname"] = billName;
            // The pipe-delimited code config string is stored verbatim; nothing here splits or
            // checks it.
            server["codeconfig"] = codeConfig;
            // TryAdd returns false and leaves the existing entry in place when the bill type is
            // already registered. The result is not checked, so a second registration for the same
            // key is dropped without notice.
            data.TryAdd(billtype, server);
        }


        /// <summary>
        /// Returns the number passed as the second add argument, for example 403 for SALE_VCHTYPE
        /// and -1 for SALEORDER_VCHTYPE. It returns 0 when the bill type is not registered.
        /// </summary>
        public static int GetPassSortID(this BillType billtype)
        {
            return getValue<int>(billtype, "passsortid");
        }

        /// <summary>
        /// Returns the stored int of the BillModuleType, which a caller can cast back to the enum.
        /// It is 0 for an unregistered type.
        /// </summary>
        public static int GetBillModule(this BillType billtype)
        {
            return getValue<int>(billtype, "billmodule");
        }

        /// <summary>
        /// Returns the stored string, for example "|A|B1|E|KIn|KOut|P|" for
        /// SALEGOODS_EXCHANGE_VCHTYPE. Entries registered with "" return "", and unregistered types
        /// return null.
        /// </summary>
        public static string GetCodeConfig(this BillType billtype)
        {
            return getValue(billtype, "codeconfig");
        }

        /// <summary>
        /// Returns the Chinese display name given at registration. PACKET_VCHTYPE, for example,
        /// returns "组装拆卸单".
        /// </summary>
        public static string GetBillName(this BillType billtype)
        {
            return getValue(billtype, "billname");
        }

        /// <summary>
        /// Several bill types share one index table; SALE_VCHTYPE, SALEBACK_VCHTYPE and
        /// SALEGOODS_EXCHANGE_VCHTYPE all return "Bill_SaleIndex". The result alone does not
        /// identify the bill type.
        /// </summary>
        public static string GetIndexTable(this BillType billtype)
        {
            return getValue(billtype, "indextable");
        }

        /// <summary>
        /// Different bill types can also share a detail table; OTHERINBILLL_VCHTYPE and
        /// OTHEROUTBILL_VCHTYPE both return "Bill_OtherInOutBill". MRP_VCHTYPE returns "".
        /// </summary>
        public static string GetDetailTable(this BillType billtype)
        {
            return getValue(billtype, "detailtable");
        }

        /// <summary>
        /// Finds a value only for 11-argument registrations with a non-blank third table, for
        /// example SELFMADE_TASKBILL_VCHTYPE gives "Bill_SelfMadeTaskBill_Product". For other
        /// entries the key was never stored.
        /// </summary>
        public static string GetDetailTable2(this BillType billtype)
        {
            return getValue(billtype, "detailtable2");
        }

        /// <summary>
        /// Returns "" for entries registered without a user-defined index table, such as
        /// ALLOT_BACK_VCHTYPE and the VIP adjustment bills.
        /// </summary>
        public static string GetUserdefineIndexTable(this BillType billtype)
        {
            return getValue(billtype, "userdefineindextable");
        }

        /// <summary>
        /// Same lookup for the user-defined detail table. Several bill types share one table here,
        /// for example the ARAP adjustments all return "Bill_AddebtBill_UserDefine".
        /// </summary>
        public static string GetUserDefineDetailTable(this BillType billtype)
        {
            return getValue(billtype, "userdefinedetailtable");
        }

        /// <summary>
        /// Returns "" for bill types registered without a serial table. Only entries that passed a
        /// name ending in "_Serial" return a table here.
        /// </summary>
        public static string GetSerialDetailTable(this BillType billtype)
        {
            return getValue(billtype, "serialdetailtable");
        }




        /// <summary>
        /// Shorthand used by all string getters so they do not repeat the type argument.
        /// </summary>
        private static string getValue(BillType billtype, string key)
        {
            return getValue<string>(billtype, key);
        }

        /// <summary>
        /// Entries are added under (int)BillType values, so the lookup depends on ToInt producing
        /// that same number. When the bill type is missing it returns default(T): 0 for int, null
        /// for string.
        /// </summary>
        private static T getValue<T>(BillType billtype, string key)
        {
            IHashObject hash = null;
            // TryGetValue lets an unregistered bill type fall through to the default instead of
            // raising KeyNotFoundException.
            if (data.TryGetValue(billtype.ToInt(), out hash))
            {
                // The key is trimmed and lowercased to match the lowercase keys written in
                // addCacheBillType, so a call with "PassSortID" or " passsortid " reads the same
                // field.
                return hash.GetValue<T>(key.Trim().ToLower());
            }
            return default(T);
        }

        /// <summary>
        /// Written only by the static constructor through addCacheBillType; the class has no public
        /// way to add, remove or replace entries. Everything after initialization is a read, which
        /// ConcurrentDictionary allows from several threads at once.
        /// </summary>
        private static ConcurrentDictionary<int, IHashObject> data;
    }
}
