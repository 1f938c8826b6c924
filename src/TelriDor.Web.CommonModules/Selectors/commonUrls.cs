/*
 * Holds the table that maps each bill type number to a display name and a page path. The static
 * constructor fills it once, before the class is first used, and SelectorUtilsService.GetLoadUrl
 * reads it with a first-match search. Each entry is a BillLoadUrl built from a name, a bill type
 * and a path whose first segment is a bracketed token; two entries also pass two extra numbers.
 * List order does not affect lookups, except where a bill type is added more than once; then the
 * earlier entry is the one found.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace TelriDor.Web.CommonModules.Selectors
{
   /// <summary>
   /// Never instantiated; all of its state sits in static fields.
   /// </summary>
   public static class commonUrls
    {
        private static ConcurrentDictionary<int, BillLoadUrl> Caches = new ConcurrentDictionary<int, BillLoadUrl>();

        /// <summary>
        /// Public and mutable, so code outside the class can add or remove entries; GetLoadUrl sees
        /// such changes on its next scan.
        /// </summary>
        public static List<BillLoadUrl> urlList = new List<BillLoadUrl>();

        /// <summary>
        /// Runs once, before the first access to urlList, so GetLoadUrl always sees the full table.
        /// </summary>
        static commonUrls()
        {
            // Receipt bill 4 and payment bill 66 are the only entries given the two extra numbers
            // 1000 and 800; all others use the three-argument constructor.
            urlList.Add(new BillLoadUrl("收款单", 4, "[FxCoreUI]/Arap/GatheringBill/GatheringBill.gspx", 1000, 800));
            // Core entries use the [FxCoreUI] token followed by an area folder, a page folder and
            // the page file.
            urlList.Add(new BillLoadUrl("采购退货单", 6, "[FxCoreUI]/Buy/BuyBackBill/BuyBackBill.gspx"));
            urlList.Add(new BillLoadUrl("报损单", 9, "[FxCoreUI]/Stocks/LoseBill/LoseBill.gspx"));
            urlList.Add(new BillLoadUrl("销售出库单", 11, "[FxCoreUI]/Sale/SaleBill/SaleBill.gspx"));
            urlList.Add(new BillLoadUrl("组合品销售出库单", 12, "[FxCoreUI]/Sale/CombinationBill/CombinationSaleBill/CombinationSaleBill.gspx"));
            urlList.Add(new BillLoadUrl("报溢单", 14, "[FxCoreUI]/Stocks/OverFlowBill/OverFlowBill.gspx"));
            urlList.Add(new BillLoadUrl("组装拆卸单", 16, "[FxCoreUI]/Stocks/PacketBill/PacketBill.gspx"));
            urlList.Add(new BillLoadUrl("同价调拨单", 17, "[FxCoreUI]/Stocks/AllotBill/AllotBill.gspx"));
            urlList.Add(new BillLoadUrl("变价调拨单", 21, "[FxCoreUI]/Stocks/AllotPriceBill/AllotPriceBill.gspx"));
            urlList.Add(new BillLoadUrl("调拨申请单", 22, "[FxCoreUI]/Stocks/AllotApplyBill/AllotApplyBill.gspx"));
            // Purchase receipt 34 is followed by purchase reject 109; the list is not sorted by
            // bill type and does not need to be.
            urlList.Add(new BillLoadUrl("采购入库单", 34, "[FxCoreUI]/Buy/BuyBill/BuyBill.gspx"));
            urlList.Add(new BillLoadUrl("采购拒收单", 109, "[FxCoreUI]/Buy/BuyQCRejectBill/BuyQCRejectBill.gspx"));
            urlList.Add(new BillLoadUrl("费用单", 36, "[FxCoreUI]/Expense/ExpenseBill/ExpenseBill.gspx"));
            urlList.Add(new BillLoadUrl("销售退货单", 45, "[FxCoreUI]/Sale/SaleBackBill/SaleBackBill.gspx"));
            urlList.Add(new BillLoadUrl("组合品销售退货单", 46, "[FxCoreUI]/Sale/CombinationBill/CombinationSaleBackBill/CombinationSaleBackBill.gspx"));
            urlList.Add(new BillLoadUrl("成本调价单", 77, "[FxCoreUI]/Expense/MoveMoneyBill/MoveMoneyBill.gspx"));
            urlList.Add(new BillLoadUrl("转款单", 57, "[FxCoreUI]/Expense/AdPriceBill/AdPriceBill.gspx"));
            // Takes the same two extra numbers as receipt bill 4.
            urlList.Add(new BillLoadUrl("付款单", 66, "[FxCoreUI]/Arap/PaymentBill/PaymentBill.gspx", 1000, 800));
            urlList.Add(new BillLoadUrl("其他收入单", 93, "[FxCoreUI]/Expense/InComeBill/InComeBill.gspx"));
            urlList.Add(new BillLoadUrl("应收减少单", 115, "[FxCoreUI]/Arap/GatherReduceBill/GatherReduceBill.gspx"));
            urlList.Add(new BillLoadUrl("应收增加单", 116, "[FxCoreUI]/Arap/GatherAddBill/GatherAddBill.gspx"));
            urlList.Add(new BillLoadUrl("应付增加单", 128, "[FxCoreUI]/Arap/PayAddBill/PayAddBill.gspx"));
            urlList.Add(new BillLoadUrl("应付减少单", 129, "[FxCoreUI]/Arap/PayReduceBill/PayReduceBill.gspx"));
            urlList.Add(new BillLoadUrl("现金费用单", 158, "[FxCoreUI]/Expense/CashExpenseBill/CashExpenseBill.gspx"));
            urlList.Add(new BillLoadUrl("业务凭证", 159, "[FxCoreUI]/Expense/AccountCredenceBill/AccountCredenceBill.gspx"));
            urlList.Add(new BillLoadUrl("销售换货单", 160, "[FxCoreUI]/Sale/SaleGoodsExchangeBill/SaleGoodsExchangeBill.gspx"));
            urlList.Add(new BillLoadUrl("采购换货单", 161, "[FxCoreUI]/Buy/BuyGoodsExchangeBill/BuyGoodsExchangeBill.gspx"));
            urlList.Add(new BillLoadUrl("销售发票", 162, "[FxCoreUI]/Arap/SaleInvoiceBill/SaleInvoiceBill.gspx"));
            urlList.Add(new BillLoadUrl("采购发票", 163, "[FxCoreUI]/Arap/BuyInvoiceBill/BuyInvoiceBill.gspx"));
            // Member bills use the [FxVipUI] token; 602 is added before 601, which changes nothing
            // because each number is searched for individually.
            urlList.Add(new BillLoadUrl("会员储值充值单", 181, "[FxVipUI]/Billings/VipAddMoneyBill/VipAddMoneyBill.gspx"));
            urlList.Add(new BillLoadUrl("积分兑换单", 183, "[FxVipUI]/Billings/VipCreditsExchangeBill/VipCreditsExchangeBill.gspx"));
            urlList.Add(new BillLoadUrl("积分调整单", 602, "[FxVipUI]/Billings/VipCreditsAdjustBill/VipCreditsAdjustBill.gspx"));
            urlList.Add(new BillLoadUrl("消费调整单", 601, "[FxVipUI]/Billings/VipConsumeAdjustBill/VipConsumeAdjustBill.gspx"));
            urlList.Add(new BillLoadUrl("报价单", 184, "[FxCoreUI]/Sale/PriceResponseBill/PriceResponseBill.gspx"));
            urlList.Add(new BillLoadUrl("询价单", 185, "[FxCoreUI]/Buy/AskPriceBill/AskPriceBill.gspx"));
            urlList.Add(new BillLoadUrl("预收款单", 189, "[FxCoreUI]/Arap/PreSettleBill/PreSettleBill.gspx"));
            urlList.Add(new BillLoadUrl("预付款单", 190, "[FxCoreUI]/Arap/PreSettlePayBill/PreSettlePayBill.gspx"));
            urlList.Add(new BillLoadUrl("其他入库单", 201, "[FxCoreUI]/Stocks/OtherInBill/OtherInBill.gspx"));
            urlList.Add(new BillLoadUrl("其他出库单", 202, "[FxCoreUI]/Stocks/OtherOutBill/OtherOutBill.gspx"));
            urlList.Add(new BillLoadUrl("请购单", 204, "[FxCoreUI]/Buy/BuyRequestBill/BuyRequestBill.gspx"));
            // Inbound and outbound cost sharing, 205 and 206, share the SharedFeeBill folder and
            // differ only in the page file.
            urlList.Add(new BillLoadUrl("入库费用分摊单", 205, "[FxCoreUI]/Expense/SharedFeeBill/InSharedFeeBill.gspx"));
            urlList.Add(new BillLoadUrl("出库费用分摊单", 206, "[FxCoreUI]/Expense/SharedFeeBill/OutSharedFeeBill.gspx"));
            urlList.Add(new BillLoadUrl("零售退货单", 215, "[FxCoreUI]/Sale/RetailBackBill/RetailBackBill.gspx"));
            urlList.Add(new BillLoadUrl("销售订单", 300, "[FxCoreUI]/Sale/SaleOrderBill/SaleOrderBill.gspx"));
            urlList.Add(new BillLoadUrl("采购订单", 301, "[FxCoreUI]/Buy/BuyOrderBill/BuyOrderBill.gspx"));
            urlList.Add(new BillLoadUrl("零售单", 305, "[FxCoreUI]/Sale/RetailBill/RetailBill.gspx"));
            urlList.Add(new BillLoadUrl("盘点单", 306, "[FxCoreUI]/Stocks/StockCheckBill/StockCheckBill.gspx"));
            urlList.Add(new BillLoadUrl("会员储值批量充值单", 312, "[FxVipUI]/Billings/VipAddMoneyBatchBill/VipAddMoneyBatchBill.gspx"));
            urlList.Add(new BillLoadUrl("组合品销售订单", 313, "[FxCoreUI]/Sale/CombinationBill/CombinationOrderBill/CombinationOrderBill.gspx"));
            urlList.Add(new BillLoadUrl("往来核销单", 450, "[FxCoreUI]/Arap/ChargeOffBill/ChargeOffBill.gspx"));
            // Allocation return 23 is added after 450; a lookup for 23 still finds it because the
            // scan covers the whole list.
            urlList.Add(new BillLoadUrl("调拨退回单", 23, "[FxCoreUI]/Stocks/AllotBackBill/AllotBackBill.gspx"));
            // Production entries 700 to 712 use the [FxMfgrUI] token under the SelfMade folder.
            urlList.Add(new BillLoadUrl("生产计划单", 700, "[FxMfgrUI]/SelfMade/SelfMadePlan/SelfMadePlanBill.gspx"));
            urlList.Add(new BillLoadUrl("生产任务单", 701, "[FxMfgrUI]/SelfMade/SelfMadeTask/SelfMadeTaskBill.gspx"));
            // Bill type 702 opens MRPCompute.gspx, not a page named after a bill.
            urlList.Add(new BillLoadUrl("MRP运算", 702, "[FxMfgrUI]/SelfMade/MRPOperation/MRPCompute.gspx"));
            urlList.Add(new BillLoadUrl("领料单", 703, "[FxMfgrUI]/SelfMade/SelfMadeMaterial/SelfMadeMaterialBill.gspx"));
            urlList.Add(new BillLoadUrl("退料单", 704, "[FxMfgrUI]/SelfMade/SelfMadeMaterialBack/SelfMadeMaterialBackBill.gspx"));
            urlList.Add(new BillLoadUrl("派工单", 707, "[FxMfgrUI]/SelfMade/SelfMadeDispatch/SelfMadeDispatchBill.gspx"));
            urlList.Add(new BillLoadUrl("工序交接单", 708, "[FxMfgrUI]/SelfMade/SelfMadeHandOver/SelfMadeHandOverBill.gspx"));
            // 705 and 706 come after 707 and 708; the order has no effect on lookup.
            urlList.Add(new BillLoadUrl("完工验收单", 705, "[FxMfgrUI]/SelfMade/SelfMadeReceive/SelfMadeReceiveBill.gspx"));
            urlList.Add(new BillLoadUrl("生产费用分摊单", 706, "[FxMfgrUI]/SelfMade/SelfMadeShareFee/SelfMadeShareFeeBill.gspx"));
            urlList.Add(new BillLoadUrl("工票", 709, "[FxMfgrUI]/SelfMade/SelfMadeTicket/SelfMadeTicketBill.gspx"));
            urlList.Add(new BillLoadUrl("车间库存盘点单", 710, "[FxMfgrUI]/SelfMade/SelfMadeCheck/SelfMadeCheckBill.gspx"));
            urlList.Add(new BillLoadUrl("车间报损单", 711, "[FxMfgrUI]/SelfMade/SelfMadeLoss/SelfMadeLossBill.gspx"));
            urlList.Add(new BillLoadUrl("车间报溢单", 712, "[FxMfgrUI]/SelfMade/SelfMadeOverFlow/SelfMadeOverFlowBill.gspx"));

            // Outsourced processing bills 800 to 810 follow under the Subcontract folder.
            urlList.Add(new BillLoadUrl("委外加工计划单", 800, "[FxMfgrUI]/Subcontract/SubcontractPlan/SubcontractPlanBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工任务单", 801, "[FxMfgrUI]/Subcontract/SubcontractTask/SubcontractTaskBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工发料单", 802, "[FxMfgrUI]/Subcontract/SubcontractMaterial/SubcontractMaterialBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工退料单", 803, "[FxMfgrUI]/Subcontract/SubcontractMaterialBack/SubcontractMaterialBackBill.gspx"));
            urlList.Add(new BillLoadUrl("委外完工验收单", 804, "[FxMfgrUI]/Subcontract/SubcontractReceive/SubcontractReceiveBill.gspx"));
            urlList.Add(new BillLoadUrl("委外完工退货单", 805, "[FxMfgrUI]/Subcontract/SubcontractBack/SubcontractBackBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工费用单", 806, "[FxMfgrUI]/Subcontract/SubcontractFee/SubcontractFeeBill.gspx"));
            urlList.Add(new BillLoadUrl("委外费用分摊单", 807, "[FxMfgrUI]/Subcontract/SubcontractShareFee/SubcontractShareFeeBill.gspx"));
            urlList.Add(new BillLoadUrl("委外库存盘点单", 808, "[FxMfgrUI]/Subcontract/SubcontractCheck/SubcontractCheckBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工报损单", 809, "[FxMfgrUI]/Subcontract/SubcontractLoss/SubcontractLossBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工报溢单", 810, "[FxMfgrUI]/Subcontract/SubcontractOverFlow/SubcontractOverFlowBill.gspx"));

            // Opening processing fee bills 130 and 131 are core pages in the Arap folder, although
            // they sit among the production entries.
            urlList.Add(new BillLoadUrl("期初应付加工费增加单", 130, "[FxCoreUI]/Arap/ProcessingFeeAddBill/ProcessingFeeAddBill.gspx"));
            urlList.Add(new BillLoadUrl("期初应付加工费减少单", 131, "[FxCoreUI]/Arap/ProcessingFeeReduceBill/ProcessingFeeReduceBill.gspx"));

            // Bill type 710 was already added above with the same name and path, so GetLoadUrl
            // returns the earlier entry and never reaches this one.
            urlList.Add(new BillLoadUrl("车间库存盘点单", 710, "[FxMfgrUI]/SelfMade/SelfMadeCheck/SelfMadeCheckBill.gspx"));

            // Purchase inspection send 107, inspection 108 and inspection report 111 complete the
            // purchase quality series begun by 109 above.
            urlList.Add(new BillLoadUrl("采购送检单", 107, "[FxCoreUI]/Buy/BuyPQSendBill/BuyPQSendBill.gspx"));

            urlList.Add(new BillLoadUrl("采购质检单", 108, "[FxCoreUI]/Buy/BuyQCBill/BuyQCBill.gspx"));

            urlList.Add(new BillLoadUrl("采购质检报告", 111, "[FxCoreUI]/Buy/BuyQCItemsBill/BuyQCItemsBill.gspx"));

            // Production quality entries 727 to 730 live under the SelfMade folder.
            urlList.Add(new BillLoadUrl("生产质检报告", 730, "[FxMfgrUI]/SelfMade/SelfMadeQCItems/SelfMadeQCItemsBill.gspx"));

            urlList.Add(new BillLoadUrl("生产送检单", 727, "[FxMfgrUI]/SelfMade/SelfMadePQSendBill/SelfMadePQSendBill.gspx"));
            urlList.Add(new BillLoadUrl("生产质检单", 728, "[FxMfgrUI]/SelfMade/SelfMadeQCBill/SelfMadeQCBill.gspx"));

            // Outsourced quality entries 827 to 830 mirror the production series under the
            // Subcontract folder.
            urlList.Add(new BillLoadUrl("委外加工送检单", 827, "[FxMfgrUI]/Subcontract/SubcontractPQSendBill/SubcontractPQSendBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工质检单", 828, "[FxMfgrUI]/Subcontract/SubcontractQCBill/SubcontractQCBill.gspx"));

            urlList.Add(new BillLoadUrl("生产质检退回单", 729, "[FxMfgrUI]/SelfMade/SelfMadeQCRejectBill/SelfMadeQCRejectBill.gspx"));

            // 827 appears again with the same name and path, so the entry above is the one
            // returned.
            urlList.Add(new BillLoadUrl("委外加工送检单", 827, "[FxMfgrUI]/Subcontract/SubcontractPQSendBill/SubcontractPQSendBill.gspx"));
            urlList.Add(new BillLoadUrl("委外加工质检退回单", 829, "[FxMfgrUI]/Subcontract/SubcontractQCRejectBill/SubcontractQCRejectBill.gspx"));

            urlList.Add(new BillLoadUrl("委外质检报告", 830, "[FxMfgrUI]/Subcontract/SubcontractQCItems/SubcontractQCItemsBill.gspx"));

        }

    }
}
