/*
 * Contract for saving and posting a money change bill. Each operation receives the full
 * MoneyChangeBillEntity and reports back through a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain;
using TelriDor.Web.Core.Billings;
namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
	public interface IMoneyChangeBillDomainService
	{
		/// <summary>
		/// 保存
		/// </summary>
		BillHandleResult Save(MoneyChangeBillEntity entity);

		/// <summary>
		/// 过账
		/// </summary>
		BillHandleResult Pass(MoneyChangeBillEntity entity);
	}
}
