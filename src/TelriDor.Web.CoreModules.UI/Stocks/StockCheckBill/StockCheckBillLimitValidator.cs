/*
 * Decides stock check page permissions. Invoke maps each power item to LimitSetting flags, handing
 * SeePage to the inherited IsVisit check, and DataBind exposes the six bill limit flags to the
 * page under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockCheckBill
{
    /// <summary>
    /// 库存盘点单权限验证
    /// </summary>
    public class StockCheckBillLimitValidator : TelriDor.Web.Core.Operator.ValidatorIsVisit, TelriDor.Web.Core.Operator.ILimitValidator, TelriDor.Web.Core.Pages.IPageContextWithLimitSettings, Galbenia.Dependency.ITransientDependency
    {
        public bool Invoke(TelriDor.Web.Core.Operator.ILimitData data)
        {
            // The framework's limit value is cast to the stock check power item enumeration before
            // it is compared.
            StockCheckBillPagePowerItem limitEnum = (StockCheckBillPagePowerItem)data.LimitEnum;
            if (limitEnum == StockCheckBillPagePowerItem.SeePage)
            {
                StockCheckBillPageParams pageParams = data.PageParams as StockCheckBillPageParams;
                // Page visibility is judged from the stock check bill type, the requested bill
                // number, the index page name, the bill permission, and whether the user may
                // either view or modify.
                return IsVisit((int)BillType.StockCheck_VCHTYPE, pageParams.BillNumberId, "Bill_StockCheckIndex"
                    , LimitSetting.LIMIT_STOCKCHECK_BILL
                    , true, LimitSetting.LIMIT_STOCKCHECK_BILL_VIEW || LimitSetting.LIMIT_STOCKCHECK_BILL_MODIFY
                    , true);
            }
            else if (limitEnum == StockCheckBillPagePowerItem.SaveDraft)
            { return LimitSetting.LIMIT_STOCKCHECK_BILL || LimitSetting.LIMIT_STOCKCHECK_BILL_MODIFY; }
            else if (limitEnum == StockCheckBillPagePowerItem.Modify)
            { return LimitSetting.LIMIT_STOCKCHECK_BILL_MODIFY; }
            else if (limitEnum == StockCheckBillPagePowerItem.Delete)
            { return LimitSetting.LIMIT_STOCKCHECK_BILL_DELETE; }
            else if (limitEnum == StockCheckBillPagePowerItem.Print)
            { return LimitSetting.LIMIT_STOCKCHECK_BILL_PRINT; }
            else if (limitEnum == StockCheckBillPagePowerItem.Export)
            { return LimitSetting.LIMIT_STOCKCHECK_BILL_EXPORT; }
            // Any power item not matched above is allowed. SaveDraft passes when either the bill
            // flag or the modify flag is set, so modify rights alone are enough to save.
            return true;
        }

        /// <summary>
        /// Each flag is published under a short LimitSetting_ key so the page script can read the
        /// user's bill, print, export, modify, view and delete rights.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_STOCKCHECK_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_STOCKCHECK_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_STOCKCHECK_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_STOCKCHECK_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_STOCKCHECK_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_STOCKCHECK_BILL_DELETE);
            return list;
        }
    }
}
