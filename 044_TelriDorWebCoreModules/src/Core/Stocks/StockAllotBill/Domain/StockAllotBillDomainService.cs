using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Validation;
using TelriDor.Web.Logger;
using ILogger = TelriDor.ILogger;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    /// <summary>
    /// Transient service for stock transfer bills; only the context factory is set when it is
    /// built, and the other members start out null.
    /// </summary>
    public class StockAllotBillDomainService : IStockAllotBillDomainService, ITransientDependency
    {
        protected IDbContext IDbContext { get; set; }
        protected StockAllotBillEntity StockAllotBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected IStockAllotBillDomainValidator Validator { get; set; }


        public StockAllotBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Logger defaults to the container's shared log and can be replaced through the setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

    }
}
