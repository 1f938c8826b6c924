/*
 * Decides whether the current user may perform each sales invoice page action, and lists the
 * related limit settings for the page. Invoke maps the requested power item to one of the
 * LIMIT_SALE_INVOICE settings. Viewing is checked through IsVisit against the requested bill.
 * Saving depends on whether the bill already exists, and any item without a branch is allowed.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    public class SaleInvoiceBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        public bool Invoke(ILimitData data)
        {
            var limit = (SaleInvoiceBillPagePowerItem)data.LimitEnum;
            if (limit == SaleInvoiceBillPagePowerItem.SeePage)
            {//查看权利
                // The page params are expected to be SaleInvoiceBillPageParams, and their
                // BillNumberId tells IsVisit which bill is being opened.
                var _pageparams = data.PageParams as SaleInvoiceBillPageParams;
                return this.IsVisit(
                    (int)BillType.INVOICE_SALE_VCHTYPE,
                    _pageparams.BillNumberId,
                    "Bill_InvoiceIndex",
                    LimitSetting.LIMIT_SALE_INVOICE_BILL,
                    false,
                    LimitSetting.LIMIT_SALE_INVOICE_VIEW,
                    false);
            }
            if (limit == SaleInvoiceBillPagePowerItem.SaveDraft)
            {
                // A positive bill number means an existing bill is being saved, so the modify
                // right applies, while a new bill needs the create right. Audit also reaches this
                // branch through its SaveDraft attribute.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_SALE_INVOICE_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_SALE_INVOICE_BILL;
                }
               
            }
            if (limit == SaleInvoiceBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SALE_INVOICE_MODIFY;
            }
            if (limit == SaleInvoiceBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SALE_INVOICE_DELETE;
            }
            if (limit == SaleInvoiceBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SALE_INVOICE_PRINT;
            }
            if (limit == SaleInvoiceBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SALE_INVOICE_EXPORT;
            }
            // Pass and any unlisted item have no branch here, so they reach this line and are
            // allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Publishes all six sales invoice limits under fixed keys, so the page can read each
            // right by name.
            var binder = new BinderLimitList();

            binder.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SALE_INVOICE_BILL);
            binder.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SALE_INVOICE_PRINT);
            binder.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_INVOICE_EXPORT);
            binder.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SALE_INVOICE_MODIFY);
            binder.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SALE_INVOICE_VIEW);
            binder.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SALE_INVOICE_DELETE);

            return binder;
        }
    }
}
