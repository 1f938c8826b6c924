using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    public class BillCalculatorTests
    {
        static BillCalculatorTests()
        {
            // the digit settings are read per session; outside a request there is none, and 8 places apply
            var ioc = IocManager.Instance;
            if (!ioc.IsRegistered<ITelriDorSession>())
            {
                ioc.Register<ITelriDorSession, TelriDorSession>();
            }
            if (!ioc.IsRegistered<ICacheDefineManager>())
            {
                ioc.IocContainer.Register(Component.For<ICacheDefineManager>().Instance(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ICacheDefineManager>(new NothingCached())));
            }
        }

        // every cache read answers nothing, so each setting reads as unset
        private class NothingCached : IInterceptor
        {
            public void Intercept(IInvocation invocation) { }
        }

        private static GridRowDataEntity Line(BillType billType)
        {
            return new GridRowDataEntity { BillType = billType, Qty = 2, MQty = 2, Tax = 13, Discount = 1, NMPrice = 90, NMTaxPrice = 113 };
        }

        [Fact]
        public void QuantityChangeKeepsThePriceTheBillKindsRuleLeadsWith()
        {
            // rule 2 keeps the tax-included price (2 x 113), rule 0 the list price (2 x 90, plus 13% tax)
            var saleByTax = new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 2, 0, 1));
            var sale = Line(BillType.SALE_VCHTYPE);
            saleByTax.AllqtyChange(sale);
            Assert.Equal(226m, sale.NTaxTotal);
            var buy = Line(BillType.BUY_VCHTYPE);
            saleByTax.AllqtyChange(buy);
            Assert.Equal(203.4m, buy.NTaxTotal);

            buy = Line(BillType.BUY_VCHTYPE);
            new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 0, 2, 1)).AllqtyChange(buy);
            Assert.Equal(226m, buy.NTaxTotal);
        }
    }
}
