/*
 * Decides whether the current user may use each pay-reduce bill operation. DataBind gives the page
 * eight named limit flags. Invoke first checks whether this is an opening-balance page, then maps
 * the requested power item to one limit setting, or hands the page-visit check to IsVisit.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Arap.PayReduceBill
{
	public class PayReduceBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
	{
		public PayReduceBillLimitValidator()
		{
		}
		public BinderLimitList DataBind(IPageController controller)
		{
			var lmtList = new BinderLimitList();
			lmtList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PAY_REDUCE_BILL);
			lmtList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PAY_REDUCE_PASS);
			lmtList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PAY_REDUCE_LOAD);
			lmtList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PAY_REDUCE_PRINT);
			lmtList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PAY_REDUCE_EXPORT);
			lmtList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PAY_REDUCE_MODIFY);
			lmtList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PAY_REDUCE_VIEW);
			lmtList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PAY_REDUCE_DELETE);
			return lmtList;
		}
		public bool Invoke(ILimitData data)
		{
			// The "as" cast yields null for any other params type, and the Ini check then
			// dereferences it.
			var param = data.PageParams as PayReduceBillPageParams;
			// Checked before the item, so on opening-balance pages every item, Save and Pass
			// included, is decided by LIMIT_INI_BILL_SEARCH alone.
			if (param.Ini == 1)
			{
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
			}
			var localLimit = (PayReduceBillPagePowerItem)data.LimitEnum;

			if (localLimit == PayReduceBillPagePowerItem.SeePage)
			{
				// Page access considers the bill id together with the new-bill, load and view
				// limits.
				return IsVisit((int)BillType.PUTMONEY_REDUCE_VCHTYPE, param.BillNumberId, "Bill_ARAPIndex", LimitSetting.LIMIT_PAY_REDUCE_BILL, LimitSetting.LIMIT_PAY_REDUCE_LOAD, LimitSetting.LIMIT_PAY_REDUCE_VIEW, true);
			}
			if (localLimit == PayReduceBillPagePowerItem.SaveDraft)
			{
				// A positive id means editing an existing bill and needs the modify right; 0 or a
				// negative id means a new bill and needs the new-bill right.
				var billNumberID = this.getBillNumberID(data);
                if (billNumberID > 0)
                {
                    return LimitSetting.LIMIT_PAY_REDUCE_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_PAY_REDUCE_BILL;
                }

            }
			if (localLimit == PayReduceBillPagePowerItem.Modify)
			{
                return LimitSetting.LIMIT_PAY_REDUCE_MODIFY;
            }
			if (localLimit == PayReduceBillPagePowerItem.Pass)
			{
                return LimitSetting.LIMIT_PAY_REDUCE_PASS;
            }
			if (localLimit == PayReduceBillPagePowerItem.Load)
			{
                return LimitSetting.LIMIT_PAY_REDUCE_LOAD;
            }
			if (localLimit == PayReduceBillPagePowerItem.Delete)
			{
                return LimitSetting.LIMIT_PAY_REDUCE_DELETE;
            }
			if (localLimit == PayReduceBillPagePowerItem.Print)
			{
                return LimitSetting.LIMIT_PAY_REDUCE_PRINT;
            }
			if (localLimit == PayReduceBillPagePowerItem.Export)
			{
                return LimitSetting.LIMIT_PAY_REDUCE_EXPORT;
            }
			// Any power item not listed above is allowed.
			return true;
		}

	}
}
