/*
 * Declares the purchase expense distribution service. It inherits base, save and pass over its
 * input, without the auditing interface, and adds LoadBill by number ID.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill
{
    /// <summary>
    /// 采购费用分摊
    /// </summary>
    public interface IBuyExpenseDistributionBillAppService :
          IBillBaseAppService,
          ISaveBillCoreAppProvider<Dtos.BuyExpenseDistributionBillInput>,
          IPassBillCoreAppProvider<Dtos.BuyExpenseDistributionBillInput>
    {
        Dtos.BuyExpenseDistributionBillOutput LoadBill(long billnumberId);
    }
}
