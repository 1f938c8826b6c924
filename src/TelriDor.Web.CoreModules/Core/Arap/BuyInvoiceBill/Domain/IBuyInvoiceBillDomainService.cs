/*
 * Domain contract for buy invoice bills: Save returns a BillHandleResult, and LoadBill reads a
 * BuyInvoiceBillOutputEntity by an Int64, that is long, bill number id.
 */
using TelriDor.Web.Core.Billings;
using System;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    public interface IBuyInvoiceBillDomainService
    {
        BillHandleResult Save(BuyInvoiceBillEntity entity);
        BuyInvoiceBillOutputEntity LoadBill(Int64 billNumberID);
    }
}
