/*
 * Holds the dependencies for a stock-import bill service: a context factory, slots for a per-call
 * context and bill, a base helper, a validator and a logger. Only the constructor has code, and it
 * stores the factory.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    public class StockImportBillDomainService : IStockImportBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }

        protected StockImportBillEntity StockImportBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IStockImportBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public StockImportBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
    }
}
