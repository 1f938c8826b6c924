/*
 * Decides whether the current user may perform a product-page action. The action code carried in
 * the limit data is cast to PtypePagePowerItem and mapped to one LimitSetting permission flag, and
 * that flag's value is returned as the answer.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using Galbenia.Web;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    public class PtypeLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // The cast does not check that the value is a defined member, so an unknown code
            // simply reaches the default case.
            var power = (PtypePagePowerItem)data.LimitEnum;
            switch (power)
            {
                case PtypePagePowerItem.SeePage:
                    // Opening the product edit page in bill-look mode (isBillLook equal to 1)
                    // checks the product-detail permission instead. Every other viewing case uses
                    // the base view permission.
                    if(data.PageParams is PTypeEditPageParams pTypeEditPageParams && pTypeEditPageParams.isBillLook==1)
                    {
                        return LimitSetting.LIMIT_PTYPEDETAIL;
                    }
                    return LimitSetting.LIMIT_PTYPE_BASE_VIEW;
                case PtypePagePowerItem.Add:
                    return LimitSetting.LIMIT_PTYPE_BASE_ADD;
                case PtypePagePowerItem.Modify:
                    return LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
                case PtypePagePowerItem.Classify:
                    return LimitSetting.LIMIT_PTYPE_BASE_CLASSIFY;
                case PtypePagePowerItem.Stop:
                    return LimitSetting.LIMIT_PTYPE_BASE_STOP;
                case PtypePagePowerItem.Delete:
                    return LimitSetting.LIMIT_PTYPE_BASE_DELETE;
                case PtypePagePowerItem.Print:
                    return LimitSetting.LIMIT_PTYPE_BASE_PRINT;
                case PtypePagePowerItem.Import:
                    return LimitSetting.LIMIT_PTYPE_BASE_IMPORT;
                case PtypePagePowerItem.Export:
                    return LimitSetting.LIMIT_PTYPE_BASE_EXPORT;
                case PtypePagePowerItem.FreeItem:
                    return LimitSetting.LIMIT_PTYPE_BASE_FREEITEM;
                case PtypePagePowerItem.BatchModify:
                    return LimitSetting.LIMIT_BATCH_MODIFY_PTYPE_INFO;
                case PtypePagePowerItem.StopBuy:
                    return LimitSetting.LIMIT_PTYPE_STOP_BUY;
                case PtypePagePowerItem.UserCodeToEntryCode:
                    return LimitSetting.LIMIT_BASE_SET_USERCODETOENTRYCODE;
                case PtypePagePowerItem.PriceManageInfo:
                    return LimitSetting.LIMIT_PRICE_MANAGE_INFO_SEARCH;
                case PtypePagePowerItem.Sort:
                    return LimitSetting.LIMIT_BASE_PTYPE_SORT;
                // Any action without a case here is permitted, so an action needs its own case to
                // be restricted.
                default:
                    return true;
            }
        }
    }
}
