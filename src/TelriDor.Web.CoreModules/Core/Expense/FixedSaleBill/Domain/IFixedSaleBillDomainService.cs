/*
 * Contract for saving and posting a fixed sale bill. Each operation takes the whole
 * FixedSaleBillEntity and returns a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain;
namespace TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain
{
	public interface IFixedSaleBillDomainService
	{
		/// <summary>
		/// 保存
		/// </summary>
		BillHandleResult Save(FixedSaleBillEntity entity);

		/// <summary>
		/// 过账
		/// </summary>
		BillHandleResult Pass(FixedSaleBillEntity entity);

	}
}
