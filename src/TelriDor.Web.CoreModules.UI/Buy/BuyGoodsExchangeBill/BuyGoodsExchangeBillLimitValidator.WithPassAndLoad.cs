/*
 * Answers, as a boolean, whether a requested action on the buy goods exchange bill page is
 * allowed, and gives the page the same flags to bind. Invoke maps each action item to a
 * LimitSetting flag, but an initial load answers with the bill-search flag for any item; DataBind
 * exposes eight flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyGoodsExchangeBill
{
    public class BuyGoodsExchangeBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        #region ILimitValidator Members

        /// <summary>
        /// Items are tested one after another, and the first match decides the result.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            #region 常规判断（非具体业务）
            // Requires data.PageParams to be a BuyGoodsExchangePageParams, since its Ini and
            // BillNumberId are read below.
            var pageParams = data.PageParams as BuyGoodsExchangePageParams;
            // An Ini of 1 takes precedence over the item, so during loading even Delete or Print
            // answers with the search flag.
            if (pageParams.Ini == 1)
            {   //如果是加载
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            #endregion
            var item = (BuyGoodsExchangeBillPagePowerItem)data.LimitEnum;
            if (item == BuyGoodsExchangeBillPagePowerItem.SeePage)
            {
                // Viewing is passed to the base IsVisit with the bill type, this bill's id, and
                // the create, load and view flags.
                return IsVisit((int)BillType.BUYGOODS_EXCHANGE_VCHTYPE, pageParams.BillNumberId, "Bill_BuyIndex", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_BILL, LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_LOAD, LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_VIEW, true);
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.SaveDraft)
            {
                // A positive id means the draft already exists, so saving it needs the modify
                // flag; an id of 0, as for a new bill, needs the create flag.
                if (this.getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_BILL;
                }
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_MODIFY;
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_PASS;
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_LOAD;
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_DELETE;
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_PRINT;
            }
            if (item == BuyGoodsExchangeBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_EXPORT;
            }
            #region 常规判断（非具体业务）
            // Any item without its own check ends here and is allowed.
            return true;
            #endregion
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // The keys are fixed strings the page reads; the list holds the flags Invoke returns,
            // except the search flag, plus the view flag passed to IsVisit.
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_DELETE);
            return list;
        }
        #endregion
    }
}
