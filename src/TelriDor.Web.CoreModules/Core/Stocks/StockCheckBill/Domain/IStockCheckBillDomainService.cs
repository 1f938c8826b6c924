/*
 * Contract for stock check bills. Save and post take StockCheckBillEntity, while loading by bill
 * number ID returns the separate StockCheckBillOutputEntity.
 */
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    public interface IStockCheckBillDomainService
    {
        //保存
        BillHandleResult Save(StockCheckBillEntity entity);

        //过账
        BillHandleResult Pass(StockCheckBillEntity entity);

        //加载审核单据
        StockCheckBillOutputEntity LoadBill(long billNumberID);

    }
}
