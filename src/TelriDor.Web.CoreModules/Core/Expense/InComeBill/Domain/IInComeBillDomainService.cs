using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
	/// <summary>
	/// Domain service for expense income bills, covering save, post, and loading one bill by its
	/// bill number id.
	/// </summary>
	public interface IInComeBillDomainService
	{
		/// <summary>
		/// 保存
		/// </summary>
		BillHandleResult Save(InComeBillEntity entity);

		/// <summary>
		/// 过账
		/// </summary>
		BillHandleResult Pass(InComeBillEntity entity);

		/// <summary>
		/// 费用收入单界面加载
		/// </summary>
		InComeBillOutputEntity LoadBill(long billNumberID);


    }
}
