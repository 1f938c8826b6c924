/*
 * Maps a bill type to the name of its index table by testing it against a long run of type groups.
 * Broad families use BillTypesHelper predicates and the rest use direct enum comparisons. Several
 * table names are shared by more than one group, for example Bill_StockIndex and Bill_ARAPIndex. A
 * type outside every group yields an empty string.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.Config
{
    #region BillIndexHelper  获取indextable

    /// <summary>
    /// 通过单据类型获取indextable表
    /// </summary>
    public class BillIndexHelper
    {
        /// <summary>
        /// Static and stateless, so it can be called with any BillType value; callers must handle
        /// the empty-string result.
        /// </summary>
        public static string GetIndexTableName(BillType billType)
        {
            // Every condition below is checked in turn with no early return, so when a type
            // matches more than one group the last matching assignment wins.
            string table = string.Empty;

            #region 查询表部分

            /**************************销售类*****************************************/
            //销售单&&序时单
            if (BillTypesHelper.IfSaleBill(billType) || BillTypesHelper.IfCombinationBill(billType))
            {
                // Combination bills share the sale index table. If IfBuyBill or any later test
                // also matches the same type, that later table replaces this one.
                table = "Bill_SaleIndex";
            }
            //采购单&&序时单
            if (BillTypesHelper.IfBuyBill(billType))
            {
                table = "Bill_BuyIndex";
            }
            //库存类(调拨单,组装单,拆卸单,盘点单|联销配货单|批发单)
            if (BillTypesHelper.IfMoveBill(billType) ||
                                billType == BillType.Savings ||
                                billType == BillType.AllAllotContract ||
                                (int)billType == ((int)BillType.WholeSaleProp + (int)BillIndxType.UpdateDown) ||
                                (int)billType == ((int)BillType.WholeSaleProp + (int)BillIndxType.Update) ||
                                billType == BillType.DeliveryNoticeProp)
            {
                // The two WholeSaleProp checks compare raw integers made by adding a BillIndxType
                // offset to WholeSaleProp. They match any value equal to that sum, whether or not
                // it is a named BillType member.
                table = "Bill_StockIndex";
            }
            //订单类
            if (BillTypesHelper.IfOrderBill(billType))
            {
                // Order bills are tested after the sale, buy and stock groups. A type that also
                // satisfies one of those ends up on Bill_OrderIndex, unless a later test matches
                // too.
                table = "Bill_OrderIndex";
            }
            //发票类
            if (BillTypesHelper.IfInvoiceBill(billType))
            {
                // Invoice bills come later still, so they win over every earlier helper group for
                // a type they also match.
                table = "Bill_InvoiceIndex";
            }
            //采购报价单（包括采购报价 修改 审核）
            if (billType == BillType.BuyPQ || billType == BillType.BuyPQAudit || billType == BillType.StocksApplicationSheet)
            {
                // StocksApplicationSheet is grouped with the buy quotation types and so shares
                // Bill_BuyPQIndex.
                table = "Bill_BuyPQIndex";
            }
            //自制报价单（包括自制报价 修改 审核）
            if (billType == BillType.SelfmadePQ || billType == BillType.SelfmadePQAudit || billType == BillType.StocksApplicationSheetSellForProperty)
            {
                table = "Bill_SelfmadePQIndex";
            }
            //委外报价单（包括委外报价 修改 审核）
            if (billType == BillType.SubcontractPQ || billType == BillType.SubcontractPQAudit || billType == BillType.StocksApplicationSheetSubcontract)
            {
                // Each quotation family pairs its quote and audit types with its own
                // StocksApplicationSheet variant, so the three families stay on separate tables.
                table = "Bill_SubcontractPQIndex";
            }
            //凭证单
            if (billType == BillType.ACCOUNT_CREDENCE_VCHTYPE)
            {
                table = "Bill_CredenceIndex";
            }
            /**************************销售类-END*************************************/

            /***********************往来类******************************/
            //应收应付款 红蓝（单据性质）期初 收付款单（收付记应付） 收付款单（收付记应收） 红字退款 蓝字退款 预收预付款
            if (billType == BillType.ARBill || billType == BillType.APBill || billType == BillType.ARInitialAmount || billType == BillType.GATHERING_VCHTYPE || billType == BillType.GatheringMoney || billType == BillType.GatheringPayBill || billType == BillType.GatheringOutNegative || billType == BillType.GatheringOut || billType == BillType.PREGATHER_VCHTYPE || billType == BillType.PREPAY_VCHTYPE)
            {
                // Ten receivable, payable and gathering types share Bill_ARAPIndex. InitialBalance
                // reaches the same table through a separate check further down.
                table = "Bill_ARAPIndex";
            }
            /***********************往来类 END******************************/
            //零售单  || 会员退货单
            if (billType == BillType.RETAILSALE_VCHTYPE || billType == BillType.RetailBackBill)
            {
                // Retail sales and retail returns share one table.
                table = "Bill_RetailIndex";
            }
            //费用单收入 支出 收入退款 支出退款
            if (billType == BillType.OTHER_INCOME_VCHTYPE || billType == BillType.EXPENSE_VCHTYPE || billType == BillType.FeeRefund)
            {
                // Income, expense and fee refunds go to the fund table, while EXPENSE_CASH_VCHTYPE
                // below has a fee table of its own.
                table = "Bill_FundIndex";
            }
            //费用单
            if (billType == BillType.EXPENSE_CASH_VCHTYPE)
            {
                table = "Bill_FeeIndex";
            }
            //共享费用单
            if (billType == BillType.BUYSHAREFEEBILL_VCHTYPE || billType == BillType.SALESHAREFEEBILL_VCHTYPE)
            {
                // Buy and sale shared-fee bills share one table, separate from the self-made and
                // subcontract share-fee tables further down.
                table = "Bill_SharedFeeIndex";
            }
            //调价单
            if (billType == BillType.CHANGE_PRICE_VCHTYPE)
            {
                table = "Bill_AdjustPriceIndex";
            }
            //盘点单
            if (billType == BillType.StockCheck_VCHTYPE)
            {
                // StockCheck_VCHTYPE is assigned after the broad stock group, so even if
                // IfMoveBill also matches it, the result is Bill_StockCheckIndex.
                table = "Bill_StockCheckIndex";
            }
            //调拔申请单
            if (billType == BillType.ALLOT_APPLY_VCHTYPE)
            {
                table = "Bill_AllotRequestIndex";
            }
            //会员充值单
            if (billType == BillType.QP_VIP_CZMONEY_VCHTYPE || billType == BillType.VIPCBack)
            {
                // VIPCBack is stored with the VIP charge bills.
                table = "Bill_VIPChargeIndex";
            }
            //会员积分兑换单
            if (billType == BillType.QP_CENTCHANGE_VCHTYPE)
            {
                table = "Bill_VipPointExchangeIndex";
            }
            //期初余额
            if (billType == BillType.InitialBalance)
            {
                table = "Bill_ARAPIndex";
            }
            //转账单
            if (billType == BillType.TransferProp)
            {
                // TransferProp goes to the stock index table through its own check, outside the
                // stock group test above.
                table = "Bill_StockIndex";
            }
            //商品生产类=》商品生产单
            if (billType == BillType.SelfMake ||
                billType == BillType.SelfMakeUpdate ||
                billType == BillType.SelfMakeVerify)
            {
                // The create, update and verify types of self-made production share one table, and
                // the subcontract group below follows the same pattern.
                table = "Bill_SelfMadeIndex";
            }
            //商品生产类=商品生产单 自制费用分摊
            if (billType == BillType.SELFMADE_SHAREFEEBILL_VCHTYPE)
            {
                table = "Bill_SelfMadeShareFeeIndex";
            }
            //商品生产类=》委外费用分摊
            if (billType == BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE || billType == BillType.SubcontractFeeApportionUpdate)
            {
                // SubcontractFeeApportionUpdate joins the subcontract share-fee type on the same
                // table.
                table = "Bill_SubcontractShareFeeIndex";
            }
            //委外类=》委外单
            if (billType == BillType.Subcontract ||
                billType == BillType.SubcontractUpdate ||
                billType == BillType.SubcontractVerify ||
                billType == BillType.SubcontractReturn)
            {
                // SubcontractReturn is grouped with the subcontract bills themselves rather than
                // given a return table.
                table = "Bill_SubcontractIndex";
            }
            //生产订单类
            if (billType == BillType.SelfMadeOrderUpdate || billType == BillType.SELFMADE_TASKBILL_VCHTYPE)
            {
                // The self-made order-update type and the self-made task bill map to one table.
                table = "Bill_SelfMadeOrderIndex";
            }

            //采购订单类
            if (billType == BillType.SubcontractOrderUpdate || billType == BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
            {
                // Subcontract order updates and subcontract task bills share
                // Bill_SubcontractOrderIndex.
                table = "Bill_SubcontractOrderIndex";
            }

            //请购单类
            if (billType == BillType.BUYREQUESTBILL_VCHTYPE)
            {
                table = "Bill_RequestIndex";
            }

            //索价响应单
            if (billType == BillType.PRICERESPONSE_VCHTYPE || billType == BillType.PRICEQUERY_VCHTYPE)
            {
                // The price response and the price query types use the same table.
                table = "Bill_AskResponsePriceIndex";
            }

            //商品生产-商品入库
            if (billType == BillType.SelfMadeStockIn || billType == BillType.SelfMadeStockInUpdate)
            {
                // Stock-in and stock-in update are kept together for self-made goods, as they are
                // below for subcontracted goods.
                table = "Bill_SelfMadeStockIndex";
            }
            //商品委外-商品入库
            if (billType == BillType.SubcontractStockIn || billType == BillType.SubcontractStockInUpdate)
            {
                table = "Bill_SubcontractStockIndex";
            }
            //商品生产盘点
            if (billType == BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE)
            {
                table = "Bill_SelfMadeStockCheckIndex";
            }

            //商品委外盘点
            if (billType == BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE)
            {
                // Stock checks for self-made and for subcontracted goods each get their own table,
                // apart from Bill_StockCheckIndex.
                table = "Bill_SubcontractStockCheckIndex";
            }
            //商品生产发料单
            if (billType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
            {
                table = "Bill_SelfMadeDispatchIndex";
            }
            //商品生产补料单
            if (billType == BillType.SELFMADE_HANDOVERBILL_VCHTYPE)
            {
                table = "Bill_SelfMadeHandOverIndex";
            }
            //商品生产退料单
            if (billType == BillType.SelfMadeReturn)
            {
                // SelfMadeReturn maps to the ticket index table, separate from the dispatch and
                // hand-over tables above.
                table = "Bill_SelfMadeTicketIndex";
            }

            //采购配件报价单（包含 采购配件报价，修改，审核）
            if (billType == BillType.BuyPQForParts)
            {
                // Parts quotations reuse the table of the ordinary buy quotation group.
                table = "Bill_BuyPQIndex";
            }

            //商品生产配件报价单（包含 生产配件报价，修改，审核）
            if (billType == BillType.SelfmadePQForParts)
            {
                // The casing differs from Bill_SelfmadePQIndex above; both spellings are kept as
                // they are.
                table = "Bill_SelfMadePQIndex";
            }

            //商品委外配件报价单（包含 委外配件报价，修改，审核）
            if (billType == BillType.SubcontractPQForParts)
            {
                // Subcontract parts quotations likewise share Bill_SubcontractPQIndex with the
                // ordinary subcontract quotations.
                table = "Bill_SubcontractPQIndex";
            }

            #endregion

            // Returns an empty string when no group matches the type.
            return table;
        }
    }


    #endregion
}
