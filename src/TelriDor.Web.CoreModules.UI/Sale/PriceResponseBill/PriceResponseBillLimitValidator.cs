/*
 * Decides page and action permissions for the price response bill by mapping each power item to a
 * limit setting. Viewing goes through the inherited IsVisit, and saving picks between the create
 * and modify rights by whether the bill already exists. DataBind exposes the same six limit
 * settings to the page under fixed keys.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Sale.PriceResponseBill
{
    /// <summary>
    /// Adds no members to the base bill parameters; Invoke casts PageParams to this type to read
    /// BillNumberId.
    /// </summary>
    public class PriceResponseBillPageParams : BillPageBaseParams
    { 

    }

    public class PriceResponseBillLimitValidator : TelriDor.Web.Core.Operator.ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, Galbenia.Dependency.ITransientDependency
    {
        public PriceResponseBillLimitValidator() { }
        public bool Invoke(ILimitData data)
        {
            PriceResponseBillPageParams pageParams = data.PageParams as PriceResponseBillPageParams;

            var enumObj = (PriceResponseBillPagePowerItem)data.LimitEnum;
            if (enumObj == PriceResponseBillPagePowerItem.SeePage)
            {
                // Viewing is checked with the bill id plus the bill and view limits; the other
                // arguments are passed to IsVisit unchanged.
                return base.IsVisit(
                    184,
                    pageParams.BillNumberId,
                    "Bill_AskResponsePriceIndex",
                    LimitSetting.LIMIT_PRICE_RESPONSE_BILL,
                    false,
                    LimitSetting.LIMIT_PRICE_RESPONSE_VIEW,
                    false);
            }
            if (enumObj == PriceResponseBillPagePowerItem.SaveDraft)
            {
                // A bill whose id is above zero needs the modify limit to save; a new bill needs
                // the bill limit.
                if (base.getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_PRICE_RESPONSE_MODIFY;
                return Config.LimitSetting.LIMIT_PRICE_RESPONSE_BILL;
            }
            if (enumObj == PriceResponseBillPagePowerItem.Modify)
            {
                return Config.LimitSetting.LIMIT_PRICE_RESPONSE_MODIFY;
            }
            if (enumObj == PriceResponseBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_PRICE_RESPONSE_DELETE;
            }
            if (enumObj == PriceResponseBillPagePowerItem.Print)
            {
                return Config.LimitSetting.LIMIT_PRICE_RESPONSE_PRINT;
            }
            if (enumObj == PriceResponseBillPagePowerItem.Export)
            {
                return Config.LimitSetting.LIMIT_PRICE_RESPONSE_EXPORT;
            }
            // Any power item not listed above is always allowed.
            return true;
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            var infos = new BinderLimitList();
            // The page reads these keys; each one carries the same limit setting that Invoke
            // checks.
            infos.AddItems("LimitSetting_BILL", Config.LimitSetting.LIMIT_PRICE_RESPONSE_BILL);
            infos.AddItems("LimitSetting_PRINT", Config.LimitSetting.LIMIT_PRICE_RESPONSE_PRINT);
            infos.AddItems("LimitSetting_EXPORT", Config.LimitSetting.LIMIT_PRICE_RESPONSE_EXPORT);
            infos.AddItems("LimitSetting_MODIFY", Config.LimitSetting.LIMIT_PRICE_RESPONSE_MODIFY);
            infos.AddItems("LimitSetting_VIEW", Config.LimitSetting.LIMIT_PRICE_RESPONSE_VIEW);
            infos.AddItems("LimitSetting_DELETE", Config.LimitSetting.LIMIT_PRICE_RESPONSE_DELETE);
            return infos;
        }
    }
}
