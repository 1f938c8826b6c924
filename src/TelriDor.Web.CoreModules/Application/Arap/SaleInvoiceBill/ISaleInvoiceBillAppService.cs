/*
 * Sale invoice bill service contract: inherits shared bill operations and SaleInvoiceBillInput
 * saving, adding LoadBill by bill number id.
 */
using TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill
{
    public interface ISaleInvoiceBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<SaleInvoiceBillInput>
    {
        SaleInvoiceBillOutput LoadBill(long billnumberId);
    }
}
