/*
 * Decides page and action permissions for the SubcontractPQSendBill page and exposes the same
 * limit flags to the page. Invoke maps each SubcontractPQSendBillPagePowerItem value to a
 * LimitSetting flag; the attributes on the page class and its Save method trigger it. DataBind
 * publishes the six flags under fixed keys so the client can use them.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos;


namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPQSendBill
{
	public class SubcontractPQSendBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
	{
		public bool Invoke(ILimitData data)
		{
			// Only the SeePage case reads these parameters, taking the bill number from them.
			var info = data.PageParams as SubcontractPQSendPageParams;

			var page = (SubcontractPQSendBillPagePowerItem)data.LimitEnum;

			switch (page)
			{
				// Passes the bill type, requested bill number, list page key and both the create
				// and view limits to the base visit check.
				case SubcontractPQSendBillPagePowerItem.SeePage: return base.IsVisit((int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE, info.BillNumberId, "Bill_SubcontractPQIndex", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_BILL, false, LimitSetting.LIMIT_SUBCONTRACT_PQSEND_VIEW);
                // A positive bill number means an existing bill, which needs the modify limit; a
                // new bill needs the create (BILL) limit.
                case SubcontractPQSendBillPagePowerItem.SaveDraft: return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_SUBCONTRACT_PQSEND_MODIFY : LimitSetting.LIMIT_SUBCONTRACT_PQSEND_BILL;
				case SubcontractPQSendBillPagePowerItem.Modify: return LimitSetting.LIMIT_SUBCONTRACT_PQSEND_MODIFY;
				case SubcontractPQSendBillPagePowerItem.Delete: return LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DELETE;
				case SubcontractPQSendBillPagePowerItem.Print: return LimitSetting.LIMIT_SUBCONTRACT_PQSEND_PRINT;
				case SubcontractPQSendBillPagePowerItem.Export: return LimitSetting.LIMIT_SUBCONTRACT_PQSEND_EXPORT;
				// Values not listed are allowed without a check.
				default: return true;
			}
		}

		public BinderLimitList DataBind(IPageController controller)
		{
			var list = new BinderLimitList();

			list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_BILL);

			list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_PRINT);

			list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_EXPORT);

			list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_MODIFY);

			list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DELETE);

            return list;
		}
	}
}
