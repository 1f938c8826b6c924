/*
 * Decides whether the current operator may take each action on the retail bill page, and lists the
 * same permission flags for binding. Invoke maps the requested action to one LimitSetting flag.
 * The exception is viewing the page, which goes through the inherited IsVisit check with the bill
 * id and the bill, load and view flags. DataBind returns all eight retail flags under label keys.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.UI.Sale.RetailBill
{
    public class RetailBillLimitValidator:ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public RetailBillLimitValidator()
        {
        }
        /// <summary>
        /// Actions the switch does not handle fall through to true. A new RetailBillPagePowerItem
        /// member is therefore allowed until a case is added for it.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            RetailBillPagePowerItem item = (RetailBillPagePowerItem)data.LimitEnum;
            // `as` gives null when the params are another type, and only the SeePage branch reads
            // them.
            RetailBillPageParams pageParams = data.PageParams as RetailBillPageParams;
            switch (item)
            {
                case RetailBillPagePowerItem.SeePage:
                    return IsVisit(305, pageParams.BillNumberId, "Bill_RetailIndex", LimitSetting.LIMIT_RETAIL_BILL, LimitSetting.LIMIT_RETAIL_LOAD, LimitSetting.LIMIT_RETAIL_VIEW, true);

                case RetailBillPagePowerItem.SaveDraft:
                    {
                        // A draft whose bill id is above zero already exists, so saving it is an
                        // edit and needs the modify flag. Id zero or below needs LIMIT_RETAIL_BILL
                        // instead.
                        long id = getBillNumberID(data);
                        if (id > 0)
                        {
                            return LimitSetting.LIMIT_RETAIL_MODIFY;
                        }
                        return LimitSetting.LIMIT_RETAIL_BILL;
                    }

                case RetailBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_RETAIL_MODIFY;

                case RetailBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_RETAIL_PASS;

                case RetailBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_RETAIL_LOAD;

                case RetailBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_RETAIL_DELETE;

                case RetailBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_RETAIL_PRINT;

                case RetailBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_RETAIL_EXPORT;
            }
            return true;
        }

        /// <summary>
        /// LIMIT_RETAIL_VIEW is listed here, though Invoke reads it only through the SeePage visit
        /// check.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_RETAIL_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_RETAIL_PASS);
            list.AddItems("Power_Load", LimitSetting.LIMIT_RETAIL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_RETAIL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_RETAIL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_RETAIL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_RETAIL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_RETAIL_DELETE);
            return list;
        }
    }
}
