/*
 * Domain contract for buy request bills. Save takes the entity wrapped in a DomainEntityContext,
 * while WriteDetail and WriteDetailPlanState are generic over the entity type T and write through
 * a caller-supplied IDbContext.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models.Bill;



namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    public interface IBuyRequestBillDomainService
    {
        BillHandleResult Save(DomainEntityContext<BuyRequestBillEntity> doMainContext);

        void WriteDetail<T>(IDbContext dbContext, T entity);

        BuyRequestBillOutputEntity LoadBill(long billNumberID);

        /// <summary>
        /// Both UpdatePlanState overloads set a BuyRequestStateEnum, this one for a list of
        /// BillIDEntity and the next for a single bill id and int type; in each, dbContext defaults
        /// to null when omitted.
        /// </summary>
        void UpdatePlanState(List<BillIDEntity> detailEntities, BuyRequestStateEnum planState,IDbContext dbContext=null);
        
        void UpdatePlanState(long billnumberId, int billType, BuyRequestStateEnum planState, IDbContext dbContext = null);

        ResultInfo ImportBill(IDbContext dbContext, BuyRequestBillEntity doMainContext);

        BuyRequestBillOutputEntity LoadBill(OrderQueryInput input);

        void WriteDetailPlanState<T>(IDbContext dbContext, T entity);

    }
}
