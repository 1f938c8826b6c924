/*
 * Checks permissions for buy goods-exchange bills by mapping each page operation to a
 * LIMIT_BUY_GOODEXCHANGE flag. Unlike the charge-off and buy-back validators, any operation not
 * named in the switch is denied. DataBind publishes no PASS, LOAD or IMPORT key, only the six
 * flags the switch uses.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyGoodsExchangeBill
{
    /// <summary>
    /// 采购换货单的权限验证
    /// </summary>
    public class BuyGoodsExchangeBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency,
        IPageContextWithLimitSettings
    {
        public BuyGoodsExchangeBillLimitValidator()
        {
        }

        public bool Invoke(ILimitData data)
        {
            // PageParams must be a BuyGoodsExchangePageParams. The SeePage case reads pp without a
            // null check.
            var pp = data.PageParams as BuyGoodsExchangePageParams;
            var item = (BuyGoodsExchangeBillPagePowerItem)data.LimitEnum;
            switch (item)
            {
                case BuyGoodsExchangeBillPagePowerItem.SeePage:
                    // The bill id goes to IsVisit as null when it is 0 or less, so a new bill is
                    // passed with no id. The load-flag slot gets a literal false, and the last
                    // argument is false.
                    return IsVisit((int)BillType.BUYGOODS_EXCHANGE_VCHTYPE, pp.BillNumberId > 0 ? (long?)pp.BillNumberId : null, "Bill_BuyGoodsExchangeIndex", LimitSetting.LIMIT_BUY_GOODEXCHANGE_BILL, false, LimitSetting.LIMIT_BUY_GOODEXCHANGE_VIEW, false);
                case BuyGoodsExchangeBillPagePowerItem.SaveDraft:
                    // A positive id from getBillNumberID is an existing bill and needs the modify
                    // flag. Otherwise the bill is new and needs the create flag.
                    return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_BUY_GOODEXCHANGE_MODIFY : LimitSetting.LIMIT_BUY_GOODEXCHANGE_BILL;//新保存的单据
                case BuyGoodsExchangeBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_BUY_GOODEXCHANGE_MODIFY;
                case BuyGoodsExchangeBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_BUY_GOODEXCHANGE_DELETE;
                case BuyGoodsExchangeBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_BUY_GOODEXCHANGE_PRINT;
                case BuyGoodsExchangeBillPagePowerItem.Export: 
                    return LimitSetting.LIMIT_BUY_GOODEXCHANGE_EXPORT;
            }
            // Reached for every operation without a case above; those requests are denied.
            return false;
        }

        //传业务权限传过来的权限editpower
        public BinderLimitList DataBind(IPageController controller)
        {
            // The keys match the switch cases in Invoke, with VIEW added.
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_GOODEXCHANGE_BILL);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_GOODEXCHANGE_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_GOODEXCHANGE_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_GOODEXCHANGE_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_GOODEXCHANGE_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_GOODEXCHANGE_DELETE);
            return result;
        }
    }
}
