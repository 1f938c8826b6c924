/*
 * Contract for lose bills. Save and post take LoseBillEntity, while loading by bill number ID
 * returns the separate LoseBillOutputEntity.
 */
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    public interface ILoseBillDomainService
    {
        //保存
        BillHandleResult Save(LoseBillEntity entity);

        //过账
        BillHandleResult Pass(LoseBillEntity entity);

        //加载审核单据
        LoseBillOutputEntity LoadBill(long billNumberID);
    }
}
