/*
 * Declares the stock allot bill domain service, marked with ITransientDependency. Its constructor
 * sets only the context factory. The Logger defaults to IocInstance.Log, and the context, entity,
 * base service and validator slots are not set here.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    public class StockAllotBillDomainService : IStockAllotBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }
        protected StockAllotBillEntity StockAllotBillEntity { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;
        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected IStockAllotBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Only the factory is assigned here. DbContext, StockAllotBillEntity, BaseUtil and
        /// Validator stay unset by this constructor.
        /// </summary>
        public StockAllotBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
    }
}
