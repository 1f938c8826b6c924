/*
 * Maps a requested page action to a permission flag for self-made dispatch bills. Invoke casts the
 * page parameters and first sends initial bills (Ini == 1) to the initial-bill search flag.
 * Viewing goes through the base IsVisit check. Save, modify, delete, print and export each return
 * the matching LimitSetting flag, and any other action is allowed. DataBind exposes the same six
 * flags to the page under fixed keys.
 */
using System;
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch
{
    public class SelfMadeDispatchBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public SelfMadeDispatchBillLimitValidator()
        {
        }

        public bool Invoke(ILimitData data)
        {
            var pageParam = data.PageParams as SelfMadeDispatchBillPageParams;
            // This check runs before the action is read, so for an initial bill every action,
            // Delete included, resolves to LIMIT_INI_BILL_SEARCH.
            if (pageParam.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;;
            }
            var queyVal = (SelfMadeDispatchBillPagePowerItem)data.LimitEnum;

            if (queyVal == SelfMadeDispatchBillPagePowerItem.SeePage)
            {
                // Viewing defers to the base IsVisit with the bill type, the bill id, the index
                // name, and the bill and view flags.
                return IsVisit((int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE, pageParam.BillNumberId, "Bill_SelfMadeDispatchIndex",LimitSetting.LIMIT_SELFMADEDISPATCH_BILL,
                    false, LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_VIEW,
                    false);

            }
            if (queyVal == SelfMadeDispatchBillPagePowerItem.SaveDraft)
            {
                // An existing bill (id above 0) needs modify permission to save a draft. A new
                // bill (id 0 or below) needs the base bill permission.
                var billnumberid = getBillNumberID(data);
                if (billnumberid > 0)
                {
                    return  LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_SELFMADEDISPATCH_BILL;
                }
            }
            else if (queyVal == SelfMadeDispatchBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_MODIFY;
            else if (queyVal == SelfMadeDispatchBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_DELETE;
            else if (queyVal == SelfMadeDispatchBillPagePowerItem.Print)
                return LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_PRINT;
            else if (queyVal == SelfMadeDispatchBillPagePowerItem.Export)
                return LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_EXPORT;
            else 
                return true;

        }

        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList binder = new BinderLimitList();
            // The key names are what the page reads; the flags match the ones Invoke returns.
            binder.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEDISPATCH_BILL);
            binder.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_PRINT);
            binder.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_EXPORT);
            binder.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_MODIFY);
            binder.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_VIEW);
            binder.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_DELETE);

            return binder;
        }


    }

}
