/*
 * Validator for stock-export bills, bound to one context and one bill. It builds a
 * CommonDomainValidator on that same context for shared checks and defines nothing beyond
 * construction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Validation
{
    public class StockExportBillDomainValidator : IStockExportBillDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected StockExportBillEntity StockExportBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StockExportBillDomainValidator(DbContext dbContext, StockExportBillEntity stockExportBillEntity)
        {
            DbContext = dbContext;
            StockExportBillEntity = stockExportBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
