/*
 * Holds what the checks for a stock transfer bill need: the IDbContext, the StockAllotBillEntity
 * being checked, and a CommonDomainValidator that the constructor creates over that same context.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Validation
{
    public class StockAllotBillDomainValidator : IStockAllotBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected StockAllotBillEntity StockAllotBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StockAllotBillDomainValidator(IDbContext dbContext, StockAllotBillEntity stockAllotBillEntity)
        {
            IDbContext = dbContext;
            StockAllotBillEntity = stockAllotBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
