/*
 * Picks the provider for the order-loading page from the page parameters. OrderBillType chooses
 * purchase or sale orders. For purchase orders, the target BillType then chooses the inspection
 * variant. The same params object is handed to the provider before it is returned.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    public class LoadOrderBillManager : ILoadOrderBillManager ,ITransientDependency
    {
        private ScriptContext context;
        private LoadOrderBillPageParam pageParams;

        public LoadOrderBillManager(ScriptContext context, LoadOrderBillPageParam pageParams)
        {
            this.context = context;
            this.pageParams = pageParams;
        }

        public ILoadOrderBillProvider CreateProvider()
        {
            var type = pageParams.OrderBillType;
            ILoadOrderBillProvider provider = null;
            // Any OrderBillType other than purchase or sale order leaves provider null, and null
            // goes back to the caller.
            if (type == BillType.BUYORDER_VCHTYPE)
            {
                if (this.pageParams.BillType == BillType.BUY_PQSENDBILL_VCHTYPE)
                {
                    provider = new BuyOrderAsPQLoadBillProvider(context);
                }
                else
                {
                    provider = new BuyOrderAsLoadBillProvider(context);
                }
            }
            else if (type == BillType.SALEORDER_VCHTYPE)
            {
                provider = new SaleOrderAsLoadBillProvider(context);
            }
            if (provider != null)
            {
                // Must happen before BindContext, which reads PageParams.BillType and
                // OrderBillType and would throw on a null PageParams.
                provider.PageParams = pageParams;
            }
            return provider;
        }
    }
}
