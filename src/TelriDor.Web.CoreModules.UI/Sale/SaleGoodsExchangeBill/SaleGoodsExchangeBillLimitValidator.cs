/*
 * Decides whether a requested action on the sale goods exchange bill page is permitted, and hands
 * the page its permission flags. Invoke short-circuits on the Ini parameter, then maps the
 * requested power item to a LimitSetting flag. The page-view case is handed to the inherited
 * IsVisit check instead. DataBind exposes the same flags under fixed keys, so the page sees the
 * values Invoke checks.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleGoodsExchangeBill
{
    public class SaleGoodsExchangeBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        #region SaleGoodsExchangeBillLimitValidator override ValidatorIsVisit

        public bool Invoke(ILimitData data)
        {
            SaleGoodsExchangeBillPageParams _param = data.PageParams as SaleGoodsExchangeBillPageParams;
            // When Ini is 1, only LIMIT_INI_BILL_SEARCH decides the result, whatever power item
            // was requested.
            if (_param.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            // LimitEnum is cast to this page's power item enum and compared against each branch in
            // turn.
            SaleGoodsExchangeBillPagePowerItem _powerItem = (SaleGoodsExchangeBillPagePowerItem)data.LimitEnum;
            if (_powerItem== SaleGoodsExchangeBillPagePowerItem.SeePage)
            {
                // Viewing the page does not read a single flag; it goes through IsVisit with the
                // bill number id and the bill, load and view flags.
                return this.IsVisit(160, _param.BillNumberId, "Bill_SaleIndex",
                    LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL,
                    LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_LOAD,
                    LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_VIEW, true);
            }
            else if (_powerItem == SaleGoodsExchangeBillPagePowerItem.SaveDraft)
            {
                // Saving a draft checks the modify flag when the bill number id is positive (for
                // example 42) and the bill flag when it is 0 or less.
                var billNumberId = getBillNumberID(data);
                if (billNumberId > 0)
                    return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY;
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL;
            }
            else if (_powerItem== SaleGoodsExchangeBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY;
            }
            else if (_powerItem== SaleGoodsExchangeBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_PASS;
            }
            else if (_powerItem== SaleGoodsExchangeBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_LOAD;
            }
            else if (_powerItem== SaleGoodsExchangeBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_DELETE;
            }
            else if (_powerItem== SaleGoodsExchangeBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_PRINT;
            }
            else if (_powerItem== SaleGoodsExchangeBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_EXPORT;
            }
            // Power items with no branch here are allowed.
            return true;
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            // Pairs each of the eight flags used in Invoke with a key for binding to the page.
            BinderLimitList _bind = new BinderLimitList();
            _bind.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL);
            _bind.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_PASS);
            _bind.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_LOAD);
            _bind.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_PRINT);
            _bind.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_EXPORT);
            _bind.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY);
            _bind.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_VIEW);
            _bind.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_DELETE);
            return _bind;
        }
        #endregion
    }
}
