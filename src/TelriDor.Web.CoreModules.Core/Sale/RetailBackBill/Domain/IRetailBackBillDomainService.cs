/*
 * Declares Save and Pass for a RetailBackBillEntity, each returning a BillHandleResult. LoadBill
 * returns a RetailBackBill_LoadBillOutputEntity by number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
    public interface IRetailBackBillDomainService
    {
        BillHandleResult Save(RetailBackBillEntity entity);
        BillHandleResult Pass(RetailBackBillEntity entity);
        RetailBackBill_LoadBillOutputEntity LoadBill(long billNumberID);
    }
}
