/*
 * Contract for saving and posting a shared fee bill. Both operations receive the whole
 * SharedFeeBillEntity and return a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain;
using TelriDor.Web.Core.Billings;
namespace TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain
{
	public interface ISharedFeeBillDomainService
	{
		/// <summary>
		/// 保存
		/// </summary>
		BillHandleResult Save(SharedFeeBillEntity entity);

		/// <summary>
		/// 过账
		/// </summary>
		BillHandleResult Pass(SharedFeeBillEntity entity);
	}
}
