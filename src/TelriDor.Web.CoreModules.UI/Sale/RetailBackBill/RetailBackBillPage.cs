/*
 * Decides whether the current operator may perform each action on the retail return bill page, and
 * supplies the same permission flags to the page for binding. Invoke checks one requested action
 * at a time. For most actions it returns the matching LimitSetting flag. Page viewing goes through
 * the inherited IsVisit check instead. DataBind exposes the flags under fixed keys, and
 * RetailBackPageParams carries the page parameters that the viewing check reads.
 */
using System;
using System.Linq;
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;


using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;

using TelriDor.DbConnection;
using Galbenia;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill;




namespace TelriDor.Web.CoreModules.UI.Sale.RetailBackBill
{
    public class RetailBackBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        /// <summary>
        /// Returns true for any action not matched below, so an item with no branch is allowed.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            RetailBackBillPagePowerItem item = (RetailBackBillPagePowerItem)data.LimitEnum;
            if (item == RetailBackBillPagePowerItem.SeePage)
            {
                // The bill id passed to IsVisit comes from these parameters, so the page must
                // supply a RetailBackPageParams.
                RetailBackPageParams p = data.PageParams as RetailBackPageParams;
                return IsVisit(215, p.BillNumberId, "Bill_RetailIndex", LimitSetting.LIMIT_RETAIL_BACK_BILL, LimitSetting.LIMIT_RETAIL_BACK_LOAD, LimitSetting.LIMIT_RETAIL_BACK_VIEW, true);
            }
            else if (item == RetailBackBillPagePowerItem.SaveDraft)
            {
                // A positive bill number id means the draft is an existing bill and needs modify
                // permission. Zero or less means a new bill, which needs the create permission.
                if (getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_RETAIL_BACK_MODIFY;
                else
                    return LimitSetting.LIMIT_RETAIL_BACK_BILL;
            }
            else if (item == RetailBackBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_RETAIL_BACK_MODIFY;
            else if (item == RetailBackBillPagePowerItem.Pass)
                return LimitSetting.LIMIT_RETAIL_BACK_PASS;
            else if (item == RetailBackBillPagePowerItem.Load)
                return LimitSetting.LIMIT_RETAIL_BACK_LOAD;
            else if (item == RetailBackBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_RETAIL_BACK_DELETE;
            else if (item == RetailBackBillPagePowerItem.Print)
                return LimitSetting.LIMIT_RETAIL_BACK_PRINT;
            else if (item == RetailBackBillPagePowerItem.Export)
                return LimitSetting.LIMIT_RETAIL_BACK_EXPORT;
            return true;
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            // Each key pairs one flag with a name the page can bind to. These eight flags are the
            // same ones Invoke returns.
            BinderLimitList link = new BinderLimitList();
            link.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_RETAIL_BACK_BILL);
            link.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_RETAIL_BACK_PASS);
            link.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_RETAIL_BACK_LOAD);
            link.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_RETAIL_BACK_PRINT);
            link.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_RETAIL_BACK_EXPORT);
            link.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_RETAIL_BACK_MODIFY);
            link.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_RETAIL_BACK_VIEW);
            link.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_RETAIL_BACK_DELETE);
            return link;
        }
    }

    /// <summary>
    /// Adds no members of its own and serves as the parameter type that Invoke casts to.
    /// </summary>
    public class RetailBackPageParams : BillPageBaseParams
    {
    }
}
