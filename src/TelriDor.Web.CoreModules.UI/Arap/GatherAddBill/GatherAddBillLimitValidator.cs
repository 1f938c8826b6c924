/*
 * Decides the permissions of the receivable-increase bill page. DataBind publishes the page's
 * limit flags under fixed keys so the client can read them. Invoke grants or denies each page
 * action from those same flags. For opening-balance pages (Ini 1), Invoke skips every per-action
 * check and returns the opening-balance search limit instead. A page visit goes through IsVisit,
 * and saving a draft depends on whether the bill already exists.
 */
using System.Web;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.GatherAddBill {
    public  class GatherAddBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings {

        /// <summary>
        /// The key names are what the page reads, so renaming a key hides that flag from the
        /// client.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList limitList =new BinderLimitList();

            limitList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_GATHERING_ADD_BILL);
            limitList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_GATHERING_ADD_PASS);
            limitList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_GATHERING_ADD_LOAD);
            limitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_GATHERING_ADD_PRINT);
            limitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_GATHERING_ADD_EXPORT);
            limitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_GATHERING_ADD_MODIFY);
            limitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_GATHERING_ADD_VIEW);
            limitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_GATHERING_ADD_DELETE);

            return limitList;
        }

        public bool Invoke(ILimitData data)
        {
            GatherAddBillPagerParams p = data.PageParams as GatherAddBillPagerParams;

            // The opening-balance check comes first, so on such pages it decides every action,
            // including SeePage and Pass.
            if(p.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            
            GatherAddBillPagePowerItem menu = (GatherAddBillPagePowerItem)data.LimitEnum;
            switch (menu) {
                //打开应收款增加单的权限
                case GatherAddBillPagePowerItem.SeePage:
                    // Opening the page defers to IsVisit, which receives the bill type, the
                    // requested bill id, the index page name and the add, load and view limits.
                    return IsVisit((int)TelriDor.Web.Models.BillType.GETMONEY_ADD_VCHTYPE, p.BillNumberId, "Bill_ARAPIndex",
                              LimitSetting.LIMIT_GATHERING_ADD_BILL, LimitSetting.LIMIT_GATHERING_ADD_LOAD,
                              LimitSetting.LIMIT_GATHERING_ADD_VIEW);
                //保存草稿
                case GatherAddBillPagePowerItem.SaveDraft:
                    // The bill id is taken from the call data, not the page parameters. A positive
                    // id means an edit and needs the modify right; otherwise the save creates a
                    // bill and needs the add right.
                    var billNumberId = getBillNumberID(data);
                    if (billNumberId > 0)
                    {
                        return LimitSetting.LIMIT_GATHERING_ADD_MODIFY;
                    }
                    else
                    {
                        return LimitSetting.LIMIT_GATHERING_ADD_BILL;
                    }

                //修改
                case GatherAddBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_GATHERING_ADD_MODIFY;
                //审核
                case GatherAddBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_GATHERING_ADD_PASS;
                //装载
                case GatherAddBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_GATHERING_ADD_LOAD;
                //删除
                case GatherAddBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_GATHERING_ADD_DELETE;
                //打印
                case GatherAddBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_GATHERING_ADD_PRINT;
                //导出
                case GatherAddBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_GATHERING_ADD_EXPORT;
                // Any power item not listed here is allowed.
                default:
                    return true;
            }
        }

    }
}
