/*
 * Declares the domain-level operations for the self-made profit bill on top of
 * ISaveBillDomainProvider for Bill_SelfMadeProfitIndex_Entity. Reverse audit runs against an
 * IDbContext that the caller passes in. The plan and order loads take a DomainEntityContext and an
 * int IfGetLastMatr, where the app-service versions take KID instead.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// 自制利润核算单 领域服务接口
    /// </summary>
    public interface ISelfMadeProfitDomainService: ISaveBillDomainProvider<Bill_SelfMadeProfitIndex_Entity>
    {
        /// <summary>
        /// Also receives the bill code and operator ID, so the caller must supply both along with
        /// the database context.
        /// </summary>
        ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID);


        /// <summary>
        /// DetailID is a string, the same as in the app-service method it backs.
        /// </summary>
        SelfMadeProfitBillIndex_LoadBillDto LoadPlanBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr);


        /// <summary>
        /// Has the same shape as LoadPlanBill, but for production orders.
        /// </summary>
        SelfMadeProfitBillIndex_LoadBillDto LoadOrderBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr);
    }
}
