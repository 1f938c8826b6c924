/*
 * Declares Save and Pass for a WtBackBillEntity, each returning a BillHandleResult; nothing is
 * loaded.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Domain
{
    public interface IWtBackBillDomainService
    {
        BillHandleResult Save(WtBackBillEntity entity);

        BillHandleResult Pass(WtBackBillEntity entity);

    }
}
