/*
 * Contract for allot apply bills. Save and post take AllotApplyBillEntity, while loading by bill
 * number ID yields the separate AllotApplyBillOutputEntity.
 */
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    public interface IAllotApplyBillDomainService
    {
        //保存
        BillHandleResult Save(AllotApplyBillEntity entity);

        //过账
        BillHandleResult Pass(AllotApplyBillEntity entity);

        //加载审核单据
        AllotApplyBillOutputEntity LoadBill(long billNumberID);
    }
}
