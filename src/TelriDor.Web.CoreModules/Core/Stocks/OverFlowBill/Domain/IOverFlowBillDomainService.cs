/*
 * Contract for overflow bills. Save and post take OverFlowBillEntity, while loading by bill number
 * ID returns the separate OverFlowBillOutputEntity.
 */
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    public interface IOverFlowBillDomainService
    {
        //保存
        BillHandleResult Save(OverFlowBillEntity entity);

        //过账
        BillHandleResult Pass(OverFlowBillEntity entity);

        //加载审核单据
        OverFlowBillOutputEntity LoadBill(long billNumberID);
    }
}
