/*
 * Maps a requested page action to a permission flag from LimitSetting. An edit-page request with
 * isBillLook set to 1 gets the bill-detail flag first. A list-page request is split by BtypeType:
 * Customer casts LimitEnum to BtypePagePowerItemC and returns a customer flag, and every other
 * type casts it to BtypePagePowerItemS and returns the matching supplier flag. Any other
 * parameters, or an action with no matching case, return true.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// Holds no fields, so each call depends only on the data passed in.
    /// </summary>
    public class BtypeLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            var pageParams1 = data.PageParams as BtypeEditPageParams;
            // Checked before the list-parameter test, so a bill-look view of one record uses the
            // bill-detail permission whatever action LimitEnum names.
            if (pageParams1 != null && pageParams1.isBillLook == 1)
            {
                return LimitSetting.LIMIT_BILL_BTYPEDETAIL;
            }
            var pageParams = data.PageParams as BtypeListPageParams;
            if (pageParams != null)
            {
                if (pageParams.BtypeType == BtypeType.Customer)
                {
                    // The cast requires LimitEnum to hold a BtypePagePowerItemC value whenever the
                    // list is for customers.
                    var btypePagePowerItem = (BtypePagePowerItemC)data.LimitEnum;
                    switch (btypePagePowerItem)
                    {
                        case BtypePagePowerItemC.SeePage:
                            {
                                var pageParams2 = data.PageParams as BtypeEditPageParams;
                                if (pageParams2 != null && pageParams2.isBillLook == 1)
                                {
                                    return LimitSetting.LIMIT_BILL_BTYPEDETAIL;
                                }
                                return LimitSetting.LIMIT_CLIENT_BASE_VIEW;
                            }
                        case BtypePagePowerItemC.Add:
                            return LimitSetting.LIMIT_CLIENT_BASE_ADD;
                        case BtypePagePowerItemC.Modify:
                            return LimitSetting.LIMIT_CLIENT_BASE_MODIFY;
                        case BtypePagePowerItemC.Classify:
                            return LimitSetting.LIMIT_CLIENT_BASE_CLASSIFY;
                        case BtypePagePowerItemC.Stop:
                            return LimitSetting.LIMIT_CLIENT_BASE_STOP;
                        case BtypePagePowerItemC.Delete:
                            return LimitSetting.LIMIT_CLIENT_BASE_DELETE;
                        case BtypePagePowerItemC.Print:
                            return LimitSetting.LIMIT_CLIENT_BASE_PRINT;
                        case BtypePagePowerItemC.Import:
                            return LimitSetting.LIMIT_CLIENT_BASE_IMPORT;
                        case BtypePagePowerItemC.Export:
                            return LimitSetting.LIMIT_CLIENT_BASE_EXPORT;
                        // Customer batch modify is governed by its own batch-modify flag, not by
                        // LIMIT_CLIENT_BASE_MODIFY.
                        case BtypePagePowerItemC.BatchModify:
                            return LimitSetting.LIMIT_BATCH_MODIFY_BTYPE_KH_INFO;
                       
                    }
                }
                else
                {
                    // Any BtypeType other than Customer is treated as a supplier.
                    var btypePagePowerItem = (BtypePagePowerItemS)data.LimitEnum;
                    switch (btypePagePowerItem)
                    {
                        case BtypePagePowerItemS.SeePage:
                            return LimitSetting.LIMIT_SUPPLY_BASE_VIEW;
                        case BtypePagePowerItemS.Add:
                            return LimitSetting.LIMIT_SUPPLY_BASE_ADD;
                        case BtypePagePowerItemS.Modify:
                            return LimitSetting.LIMIT_SUPPLY_BASE_MODIFY;
                        case BtypePagePowerItemS.Classify:
                            return LimitSetting.LIMIT_SUPPLY_BASE_CLASSIFY;
                        case BtypePagePowerItemS.Stop:
                            return LimitSetting.LIMIT_SUPPLY_BASE_STOP;
                        case BtypePagePowerItemS.Delete:
                            return LimitSetting.LIMIT_SUPPLY_BASE_DELETE;
                        case BtypePagePowerItemS.Print:
                            return LimitSetting.LIMIT_SUPPLY_BASE_PRINT;
                        case BtypePagePowerItemS.Import:
                            return LimitSetting.LIMIT_SUPPLY_BASE_IMPORT;
                        case BtypePagePowerItemS.Export:
                            return LimitSetting.LIMIT_SUPPLY_BASE_EXPORT;
                        // Supplier batch modify likewise has its own flag, the supplier
                        // counterpart of the customer batch-modify flag.
                        case BtypePagePowerItemS.BatchModify:
                            return LimitSetting.LIMIT_BATCH_MODIFY_BTYPE_GHS_INFO;
                    }
                }
                // Reached when LimitEnum matches no case in the chosen switch; such actions are
                // allowed.
                return true;
            }
            // Parameters that are neither a bill-look edit page nor a list page are not restricted
            // here.
            return true;
        }
    }
}
