/*
 * Declares the AdPrice bill service: base, save, pass and auditing contracts over
 * AdPriceBillInput, plus LoadBill.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.AdPriceBill
{
    public interface IAdPriceBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<AdPriceBillInput>,
        IPassBillCoreAppProvider<AdPriceBillInput>,
        IBillAuditingAppService<AdPriceBillInput>
    {
        AdPriceBillOutput LoadBill(long billnumberId);
    }
}
