/*
 * Contract for retail back bills: save, post and load by bill number ID. BacthPrintBill returns
 * the same output type as LoadBill but runs on an IDbContext supplied by the caller.
 */
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
    public interface IRetailBackBillDomainService
    {
        //保存
        BillHandleResult Save(RetailBackBillEntity entity);

        //过账
        BillHandleResult Pass(RetailBackBillEntity entity);

        //加载详细单据
        RetailBackBill_LoadBillOutputEntity LoadBill(long billNumberID);
        
        //批量打印
        RetailBackBill_LoadBillOutputEntity BacthPrintBill(long billNumberID, IDbContext conn);
    }
}
