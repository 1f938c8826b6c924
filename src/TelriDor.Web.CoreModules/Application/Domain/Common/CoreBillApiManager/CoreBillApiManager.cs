/*
 * Forwards four automatic posting requests for a bill number to the order domain services: gather
 * and pre bills go to the sale-order service, payment and pre-pay bills to the buy-order service.
 * Each method resolves its service from the container at call time, passing string.Empty as the
 * name, and returns that service's result unchanged, so the class keeps no state between calls.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Domain.Common.CoreBillApiManager
{
    public class CoreBillApiManager: ICoreBillApiManager, ITransientDependency
    {
        public BillHandleResult AutoPostGatherBill(long billnumberid)
        {
            // The service is looked up on every call rather than injected, so each call gets
            // whatever the container hands out at that moment.
            var saleOrderBillApiManager = IocInstance.Resolve<ISaleOrderBillDomainService>(string.Empty);
            return saleOrderBillApiManager.AutoPostGatherBill(billnumberid);
        }

        public BillHandleResult AutoPostPaymentBill(long billnumberid)
        {
            var buyOrderBillApiManager = IocInstance.Resolve<IBuyOrderBillDomainService>(string.Empty);
            return buyOrderBillApiManager.AutoPostPaymentBill(billnumberid);
        }

        public BillResultOutput AutoPostPreBill(long billnumberid)
        {
            var saleOrderBillApiManager = IocInstance.Resolve<ISaleOrderBillDomainService>(string.Empty);
            return saleOrderBillApiManager.AutoPostPreBill(billnumberid);
        }

        public BillResultOutput AutoPostPrePayBill(long billnumberid)
        {
            var buyOrderBillApiManager = IocInstance.Resolve<IBuyOrderBillDomainService>(string.Empty);
            return buyOrderBillApiManager.AutoPostPrePayBill(billnumberid);
        }
    }
}
