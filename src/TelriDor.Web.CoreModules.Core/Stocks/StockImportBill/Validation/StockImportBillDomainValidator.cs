/*
 * Validator for stock-import bills, bound to one context and one bill. It builds a
 * CommonDomainValidator on that same context for shared checks and defines nothing beyond
 * construction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation
{
    public class StockImportBillDomainValidator : IStockImportBillDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected StockImportBillEntity StockImportBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StockImportBillDomainValidator(DbContext dbContext, StockImportBillEntity stockImportBillEntity)
        {
            DbContext = dbContext;
            StockImportBillEntity = stockImportBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
