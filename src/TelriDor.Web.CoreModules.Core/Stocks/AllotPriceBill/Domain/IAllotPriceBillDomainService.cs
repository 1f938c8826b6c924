/*
 * Declares Save, Pass and LoadBill for allot price bills. LoadAllotApplyBill returns the same
 * AllotPriceBillOutputEntity, taking a bill number plus a list of int order ids.
 */
using TelriDor.Web.Core.Billings;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
    public interface IAllotPriceBillDomainService
    {
        BillHandleResult Save(AllotPriceBillEntity entity);

        BillHandleResult Pass(AllotPriceBillEntity entity);

        AllotPriceBillOutputEntity LoadBill(long billNumberID);

        AllotPriceBillOutputEntity LoadAllotApplyBill(long billNumberID, List<int> OrderIds);
    }
}
