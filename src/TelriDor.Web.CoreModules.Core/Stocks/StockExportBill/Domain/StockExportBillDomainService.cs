/*
 * Holds the dependencies for a stock-export bill service: a context factory, slots for a per-call
 * context and bill, a base helper, a validator and a logger. Only the constructor has code, and it
 * stores the factory.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain
{
    public class StockExportBillDomainService : IStockExportBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }

        protected StockExportBillEntity StockExportBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IStockExportBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public StockExportBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
    }
}
