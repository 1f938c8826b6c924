/*
 * Decides whether the user may perform an action on the subcontract receive bill page, and
 * publishes the receive-bill permission flags to the page. When Ini is 1, Invoke returns the
 * opening-bill search permission for every requested action. Otherwise it maps the requested power
 * item to one permission setting. SeePage goes to the inherited IsVisit check, and SaveDraft picks
 * between the base right and the modify right by bill id. DataBind exposes eight permission values
 * under fixed keys.
 */
using Galbenia.Dependency;

using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;


namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{
	/// <summary>
	/// 委外收货单权限验证器
	/// </summary>
	public class SubcontractReceiveBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
	{
		public bool Invoke(ILimitData data)
		{
			var pageParams = data.PageParams as SubcontractReceiveBillPageParams;

			if (pageParams.Ini == 1)
			{
				return LimitSetting.LIMIT_INI_BILL_SEARCH;
			}
			else
			{
                SubcontractReceiveBillPagePowerItem item = (SubcontractReceiveBillPagePowerItem)data.LimitEnum;
				//默认项
                if (item == SubcontractReceiveBillPagePowerItem.SeePage)
				{
					// Hands the receive bill type, the bill id, a page key and three rights (base,
					// load, view) to the inherited IsVisit check.
					return IsVisit(BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE.ToInt(), pageParams.BillNumberId, "Bill_SubcontractIndex", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL, LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_LOAD, LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_VIEW);
                }else  if (item == SubcontractReceiveBillPagePowerItem.SaveDraft)
                {
                    // Saving over an existing bill (id above 0) needs the modify right. A new bill
                    // (id 0 or below) needs the base bill right.
                    long bid=getBillNumberID(data);
                    if (bid > 0)
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_MODIFY;
                    }
                    else
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL;
                    }
                }//处理草稿
                else if (item == SubcontractReceiveBillPagePowerItem.Modify)
                {
                    return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_MODIFY;
                }
				else if(item == SubcontractReceiveBillPagePowerItem.Pass)
				{
					return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_PASS;
				}
				else if (item == SubcontractReceiveBillPagePowerItem.Load)
                {
                    return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_LOAD;
                }
                else if (item == SubcontractReceiveBillPagePowerItem.Delete)
                {
                    return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_DELETE;
                }
				else if (item == SubcontractReceiveBillPagePowerItem.Print)
                {
                    return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_PRINT;
                }
				else if (item == SubcontractReceiveBillPagePowerItem.Export)
                {
                    return LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_EXPORT;
                }

				// Any power item not matched above is allowed without a permission check.
				return true;
			}
		}

		public BinderLimitList DataBind(IPageController controller)
		{
            BinderLimitList list = new BinderLimitList();
            // Each key is LimitSetting_ plus an action name and is paired with one receive-bill
            // permission value.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_DELETE);
			return list;
		}
	}
}
