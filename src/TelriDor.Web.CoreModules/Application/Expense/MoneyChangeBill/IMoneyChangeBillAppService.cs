using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill
{
    /// <summary>
    /// 资金变动单的应用服务: the save and pass the money change page calls.
    /// </summary>
    public interface IMoneyChangeBillAppService : IBillBaseAppService
    {
        BillResultOutput Save(MoneyChangeBillInput input);

        BillResultOutput Pass(MoneyChangeBillInput input);
    }
}
