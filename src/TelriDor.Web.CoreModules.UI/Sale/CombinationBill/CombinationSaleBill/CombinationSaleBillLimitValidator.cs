/*
 * Decides whether the current operator may perform a requested action on the combination sale bill
 * page. Invoke casts the limit enum to CombinationSaleBillPagePowerItem and tests the actions in
 * order, returning at the first match. SeePage is handed to the inherited IsVisit with the
 * requested bill number and the sale bill, load and view limits. Every other listed action maps
 * directly to its LimitSetting flag.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBill
{
	/// <summary>
	/// 组合装销售开单权限设置
	/// </summary>
	public class CombinationSaleBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency
	{
		#region Method

		/// <summary>
		/// 权限设置
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool Invoke(ILimitData data)
		{
			var tryCatch = (CombinationSaleBillPagePowerItem)data.LimitEnum;

			if (tryCatch == CombinationSaleBillPagePowerItem.SeePage)
			{
				var param = data.PageParams as CombinationSaleBillPageParams;
				// The SeePage check takes the page's BillNumberId, so the answer is worked out
				// together with the bill being opened.
				return IsVisit(12,
					param.BillNumberId,
					"Bill_SaleIndex",
					LimitSetting.LIMIT_COMBINATION_SALE_BILL,
					LimitSetting.LIMIT_COMBINATION_SALE_LOAD,
					LimitSetting.LIMIT_COMBINATION_SALE_VIEW,
					true);
			}

			if (tryCatch == CombinationSaleBillPagePowerItem.SaveDraft)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_BILL;
			}

			if (tryCatch == CombinationSaleBillPagePowerItem.Modify)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_MODIFY;
			}

			if (tryCatch == CombinationSaleBillPagePowerItem.Pass)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_PASS;
			}

			if (tryCatch == CombinationSaleBillPagePowerItem.Load)
			{

				return LimitSetting.LIMIT_COMBINATION_SALE_LOAD;
			}
			if (tryCatch == CombinationSaleBillPagePowerItem.Delete)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_DELETE;
			}

			if (tryCatch == CombinationSaleBillPagePowerItem.Print)
			{

				return LimitSetting.LIMIT_COMBINATION_SALE_PRINT;
			}

			if (tryCatch == CombinationSaleBillPagePowerItem.Export)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_EXPORT;
			}

			// Any enum value not matched above is allowed.
			return true;
		}

		#endregion
	}
}
