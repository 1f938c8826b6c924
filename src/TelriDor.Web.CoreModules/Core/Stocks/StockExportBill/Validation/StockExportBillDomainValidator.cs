/*
 * Holds a stock-export bill, its context and a CommonDomainValidator built on that context. This
 * class declares only these properties and the constructor.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Validation
{
    /// <summary>
    /// 出货单据业务验证
    /// 相关说明可参见StockExportBillDomainStandardValidator
    /// </summary>
    public class StockExportBillDomainValidator : IStockExportBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected StockExportBillEntity StockExportBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StockExportBillDomainValidator(IDbContext dbContext, StockExportBillEntity stockExportBillEntity)
        {
            IDbContext = dbContext;
            StockExportBillEntity = stockExportBillEntity;

            // Built on the same context as the bill's own.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }



    }
}
