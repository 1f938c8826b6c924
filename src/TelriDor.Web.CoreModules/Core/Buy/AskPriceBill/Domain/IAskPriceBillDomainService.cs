/*
 * Domain contract for ask price bills. Save takes the entity wrapped in a DomainEntityContext,
 * while WriteBuyData and WriteBuyDataState take a caller-supplied IDbContext, a bill number id and
 * a TelriDor.Web.Models.BillType. LoadBill is overloaded by id or by OrderQueryInput, and
 * LoadRequestBill returns a BuyRequestQueryEntity.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    public interface IAskPriceBillDomainService
    {
        BillHandleResult Save(DomainEntityContext<AskPriceBillEntity> doMainContext);

        void WriteBuyData(IDbContext dbContext, long billnumberId, TelriDor.Web.Models.BillType billType);
        void WriteBuyDataState(IDbContext dbContext, long billnumberId, TelriDor.Web.Models.BillType billType);

        AskPriceBillOutput LoadBill(long billNumberID);
        /// <summary>
        /// Both LoadBill overloads return AskPriceBillOutput, so a caller gets the same shape
        /// whether it queries by id or by OrderQueryInput.
        /// </summary>
        AskPriceBillOutput LoadBill(OrderQueryInput input);
        BuyRequestQueryEntity LoadRequestBill(BuyRequestQueryInput input);
        ResultInfo ImportBill(IDbContext dbContext, AskPriceBillEntity doMainContext);
    }
}
