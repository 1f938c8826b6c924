/*
 * Saves or posts a stock transfer bill through StockIndexBill.Handle, passing the injected
 * IDbContextFactory and the entity. Save passes false as the last argument and Pass passes true.
 * Each call first stores the entity in the StockAllotBillEntity property, so that property holds
 * the bill most recently handled by this instance.
 */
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
        /// Set to IocInstance.Log when the instance is created; the public setter lets callers swap
        /// it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;


        /// <summary>
        /// 保存: the bill's stock index, as the other stock bills save theirs (StockIndexBill)
        /// </summary>
        public BillHandleResult Save(StockAllotBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, StockAllotBillEntity = entity, false);

        /// <summary>
        /// 过账: saved as Save does, then posted
        /// </summary>
        public BillHandleResult Pass(StockAllotBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, StockAllotBillEntity = entity, true);
    }
}
