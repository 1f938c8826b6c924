/*
 * Declares the combination sale-back service. Save and Pass take a CombinationSaleBackBillEntity,
 * and LoadBill returns that same type. LoadDetail returns a list of detail entities for ids passed
 * as one string.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain
{
    public interface ICombinationSaleBackBillDomainService
    {
        BillHandleResult Save(CombinationSaleBackBillEntity entity);

        BillHandleResult Pass(CombinationSaleBackBillEntity entity);

        CombinationSaleBackBillEntity LoadBill(long billNumberID);
        List<CombinationSaleBackBillDetailEntity> LoadDetail(string ids);
    }
}
