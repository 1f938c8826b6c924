/*
 * Fills the bootstrapper's map for version 2.0. Each call stores a method name such as
 * "FxApi.Etype" under the key "fxapi.etype" with its invoker type, and registers that type as
 * transient if it is not registered yet. The calls follow the numbered headings: account and
 * token, base data, bill operations, funds, auxiliary accounting, production and requests.
 */
using TelriDor.Web.Api.Binding;
using TelriDor.Web.Api.Invoker.Basic;
using TelriDor.Web.Api.Token;

namespace TelriDor.Web.Api
{
    internal class ApiRegister20
    {
        internal ApiRegister20()
        {
        }

        /// <summary>
        /// Order matters only for repeated names: TryAdd keeps the first type stored under a key,
        /// so a later duplicate would be dropped without any error.
        /// </summary>
        internal void Register(ApiBootstrapper bootstrapper)
        {
            ////1.账号及Token
            bootstrapper.AddApi<ApiBinding20>("FxApi.ApiBinding");
            // The binding name and the two token names are the only methods for which
            // AppidValidation requires AppKey, clears the app info cache first and compares AppKey
            // with the stored secret.
            bootstrapper.AddApi<AllocateToken20>("FxApi.AllocateToken");
            bootstrapper.AddApi<RefreshToken20>("FxApi.RefreshToken");

            ////2.基础资料
            bootstrapper.AddApi<EtypeInvoker>("FxApi.Etype");

            //2.2部门
            bootstrapper.AddApi<DtypeInvoker>("FxApi.Dtype");

            //2.3商品
            bootstrapper.AddApi<PtypeInvoker>("FxApi.Ptype");
            // Stock queries have their own key and invoker, separate from the goods data above.
            bootstrapper.AddApi<PtypeStockInvoker>("FxApi.PtypeStock");

            //2.4计量单位
            bootstrapper.AddApi<UnitInvoker>("FxApi.Unit");

            //2.5参数设置
            bootstrapper.AddApi<ErpSettingInvoker>("FxApi.ErpSetting");

            //2.6商品类别
            bootstrapper.AddApi<PtypeCategoryInvoker>("FxApi.PtypeCategory");

            //2.7品牌
            bootstrapper.AddApi<PtypeBrandInvoker>("FxApi.PtypeBrand");

            //2.8往来单位
            bootstrapper.AddApi<BtypeInvoker>("FxApi.Btype");

            //2.9会计科目
            bootstrapper.AddApi<AcItemsInvoker>("FxApi.AcItems");

            //2.10仓库
            bootstrapper.AddApi<KtypeInvoker>("FxApi.Ktype");

            ////3单据操作
            bootstrapper.AddApi<OtherBillOperationInvoker>("FxApi.OtherBillOperation");

            //3.1购销存单据
            //3.1.1 销售订单
            // waits for its invoker, which no part holds in this version (026 has one of the older shape)
            //bootstrapper.AddApi<Invoker.Bill.SaleOrderBillInvoker>("FxApi.SaleOrderBill");

            //3.1.2 销售出库单
            // waits for its invoker, which no part holds in this version (026 has one of the older shape)
            //bootstrapper.AddApi<Invoker.Bill.SaleBillInvoker>("FxApi.SaleBill");

            //3.1.3 销售退货单
            bootstrapper.AddApi<Invoker.Bill.SaleBackBillInvoker>("FxApi.SaleBackBill");

            //3.1.4 销售换货单
            bootstrapper.AddApi<Invoker.Bill.SaleGoodsExchangeBillInvoker>("FxApi.SaleGoodsExchangeBill");

            //3.1.5 零售出库单
            bootstrapper.AddApi<Invoker.Bill.RetailBillInvoker>("FxApi.RetailBill");

            //3.1.6 零售退货单
            bootstrapper.AddApi<Invoker.Bill.RetailBackBillInvoker>("FxApi.RetailBackBill");

            //3.1.7 采购订单
            bootstrapper.AddApi<Invoker.Bill.BuyOrderBillInvoker>("FxApi.BuyOrderBill");

            //3.1.8 采购入库单
            bootstrapper.AddApi<Invoker.Bill.BuyBillInvoker>("FxApi.BuyBill");

            //3.1.9 采购退货单
            bootstrapper.AddApi<Invoker.Bill.BuyBackBillInvoker>("FxApi.BuyBackBill");

            //3.1.10 调拨单
            bootstrapper.AddApi<Invoker.Bill.AllotBillInvoker>("FxApi.AllotBill");
            // Sits under the transfer heading but is a separate key with its own invoker type.
            bootstrapper.AddApi<Invoker.Bill.AllotPriceBillInvoker>("FxApi.AllotPriceBill");

            //3.1.11 其他出库单
            bootstrapper.AddApi<Invoker.Bill.OtherOutBillInvoker>("FxApi.OtherOutBill");

            //3.1.12 其他入库单
            bootstrapper.AddApi<Invoker.Bill.OtherInBillInvoker>("FxApi.OtherInBill");

            //3.1.13 库存盘点单
            bootstrapper.AddApi<Invoker.Bill.StockCheckBillInvoker>("FxApi.StockCheckBill");

            //3.2资金单据
            //3.2.1 收款单
            bootstrapper.AddApi<Invoker.Bill.GatheringBillInvoker>("FxApi.GatheringBill");

            //3.2.2 付款单
            bootstrapper.AddApi<Invoker.Bill.PaymentBillInvoker>("FxApi.PaymentBill");

            //3.3辅助核算
            //3.3.1 预收预付款
            bootstrapper.AddApi<Invoker.Bill.PreSettleBillInvoker>("FxApi.PreSettleBill");
            // The prepayment heading covers two keys, each with its own invoker type.
            bootstrapper.AddApi<Invoker.Bill.PreSettlePayBillInvoker>("FxApi.PreSettlePayBill");

            //3.3.2 收支单
            bootstrapper.AddApi<Invoker.Bill.CashExpenseBillInvoker>("FxApi.CashExpenseBill");
            // The income-and-expense heading covers three keys, each with its own invoker.
            bootstrapper.AddApi<Invoker.Bill.ExpenseBillInvoker>("FxApi.ExpenseBill");
            bootstrapper.AddApi<Invoker.Bill.InComeBillInvoker>("FxApi.InComeBill");

            //3.3.3 凭证
            bootstrapper.AddApi<Invoker.Bill.AccountCredenceBillInvoker>("FxApi.AccountCredenceBill");

            //3.3.4 审核反审批
            bootstrapper.AddApi<Invoker.Bill.PassVchBatchInvoker>("FxApi.PassVchBatch");

            //3.3.5 删除
            bootstrapper.AddApi<Invoker.Bill.DeleteVchBatchInvoker>("FxApi.DeleteVchBatch");


            //3.4生产
            //3.4.1 自制领料单
            bootstrapper.AddApi<Invoker.Bill.SelfMadeMaterialInvoker>("FxApi.SelfMadeMaterial");
            // A second name for the same invoker: both keys resolve SelfMadeMaterialInvoker, and
            // the type is registered only once because IsRegistered is already true.
            bootstrapper.AddApi<Invoker.Bill.SelfMadeMaterialInvoker>("FxApi.SelfMadeMaterialBill");
            // Types from the V10 namespace go through the same call and follow the same key rules
            // as the others.
            bootstrapper.AddApi<Invoker.V10.Bill.SelfMadeMaterialBackInvoker>("FxApi.SelfMadeMaterialBack");

            //3.4.2 自制加工入库
            bootstrapper.AddApi<Invoker.Bill.SelfMadeReceiveBillInvoker>("FxApi.SelfMadeReceiveBill");

            //3.5申请
            //3.5.1 请购单
            bootstrapper.AddApi<Invoker.V10.Bill.BuyRequestBillInvoker>("FxApi.BuyRequestBill");
            //3.5.2 询价单
            bootstrapper.AddApi<Invoker.V10.Bill.AskPriceBillInvoker>("FxApi.AskPriceBill");
            //3.5.3 报价单
            bootstrapper.AddApi<Invoker.V10.Bill.PriceResponseBillInvoker>("FxApi.PriceResponseBill");
        }
    }
}
