/*
 * Stores a DbContext and a stock allot bill entity for validation. Its constructor builds a
 * CommonDomainValidator on that same context, and the class declares no validation methods of its
 * own.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Validation
{
    public class StockAllotBillDomainValidator : IStockAllotBillDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected StockAllotBillEntity StockAllotBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }
        public StockAllotBillDomainValidator(DbContext dbContext, StockAllotBillEntity stockAllotBillEntity)
        {
            this.DbContext = dbContext;
            this.StockAllotBillEntity = stockAllotBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
