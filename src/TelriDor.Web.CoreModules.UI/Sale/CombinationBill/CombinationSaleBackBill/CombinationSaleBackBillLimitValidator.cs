/*
 * Decides whether the current operator may perform a requested action on the combination
 * sale-return bill page. Invoke casts the limit enum from ILimitData to
 * CombinationSaleBackBillPagePowerItem and checks it against each action in turn, returning at the
 * first match. SeePage is handed to the inherited IsVisit along with the requested bill number and
 * the bill, load and view limits. Every other listed action returns its own LimitSetting flag.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBackBill
{
	/// <summary>
	/// 组合装销售退货开单权限设置
	/// </summary>
	public class CombinationSaleBackBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency
	{
		#region Method

		/// <summary>
		/// 权限设置
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool Invoke(ILimitData data)
		{
			var tryCatch = (CombinationSaleBackBillPagePowerItem)data.LimitEnum;

			if (tryCatch == CombinationSaleBackBillPagePowerItem.SeePage)
			{
				var param = data.PageParams as CombinationSaleBackBillPageParams;
				// IsVisit receives the BillNumberId from the page params, so the SeePage answer is
				// worked out together with the bill being opened.
				return IsVisit(46,
					param.BillNumberId,
					"Bill_SaleIndex",
					LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL,
					LimitSetting.LIMIT_COMBINATION_SALE_BACK_LOAD,
					LimitSetting.LIMIT_COMBINATION_SALE_BACK_VIEW,
					true);
			}

			if (tryCatch == CombinationSaleBackBillPagePowerItem.SaveDraft)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL;
			}

			if (tryCatch == CombinationSaleBackBillPagePowerItem.Modify)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY;
			}

			if (tryCatch == CombinationSaleBackBillPagePowerItem.Pass)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_PASS;
			}

			if (tryCatch == CombinationSaleBackBillPagePowerItem.Load)
			{

				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_LOAD;
			}
			if (tryCatch == CombinationSaleBackBillPagePowerItem.Delete)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_DELETE;
			}

			if (tryCatch == CombinationSaleBackBillPagePowerItem.Print)
			{

				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_PRINT;
			}

			if (tryCatch == CombinationSaleBackBillPagePowerItem.Export)
			{
				return LimitSetting.LIMIT_COMBINATION_SALE_BACK_EXPORT;
			}

			// Any enum value not matched above is allowed.
			return true;
		}

		#endregion
	}
}
