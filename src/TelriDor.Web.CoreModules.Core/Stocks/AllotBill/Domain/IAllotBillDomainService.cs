/*
 * Declares Save, Pass and LoadBill for allot bills. LoadAllotApplyBill also returns an
 * AllotBillOutputEntity, built from a bill number plus a list of int order ids.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    public interface IAllotBillDomainService
    {
        BillHandleResult Save(AllotBillEntity entity);

        BillHandleResult Pass(AllotBillEntity entity);

        AllotBillOutputEntity LoadBill(long billNumberID);

        AllotBillOutputEntity LoadAllotApplyBill(long billNumberID, List<int> OrderIds);
    }
}
