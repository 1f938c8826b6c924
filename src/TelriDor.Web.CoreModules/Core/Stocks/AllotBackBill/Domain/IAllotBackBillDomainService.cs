/*
 * Contract for allot back bills. Save and post take AllotBackBillEntity, while loading by bill
 * number ID yields the separate AllotBackBillOutputEntity.
 */
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public interface IAllotBackBillDomainService
    {
        //保存
        BillHandleResult Save(AllotBackBillEntity entity);

        //过账
        BillHandleResult Pass(AllotBackBillEntity entity);

        //加载审核单据
        AllotBackBillOutputEntity LoadBill(long billNumberID);

    }
}
