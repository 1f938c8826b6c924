/*
 * Decides whether the current user may perform a stock-page action, for callers that pass it an
 * ILimitData. The action code is mapped to one configured LimitSetting flag, and that flag is the
 * answer. The class is marked with ITransientDependency.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    public class StockLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // LimitEnum is cast straight to StockPagePowerItem, so the caller must supply a value
            // from that enum. For example, a Delete code returns LIMIT_STOCK_BASE_DELETE.
            var limit = (StockPagePowerItem)data.LimitEnum;

            if (limit is StockPagePowerItem.SeePage)
            {
                return LimitSetting.LIMIT_STOCK_BASE_VIEW;
            }
            else if (limit is StockPagePowerItem.Add)
            {
                return LimitSetting.LIMIT_STOCK_BASE_ADD;
            }
            else if (limit is StockPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_STOCK_BASE_MODIFY;
            }
            else if (limit is StockPagePowerItem.Classify)
            {
                return LimitSetting.LIMIT_STOCK_BASE_CLASSIFY;
            }
            else if (limit is StockPagePowerItem.Stop)
            {
                return LimitSetting.LIMIT_STOCK_BASE_STOP;
            }
            else if (limit is StockPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_STOCK_BASE_DELETE;
            }
            else if (limit is StockPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_STOCK_BASE_PRINT;
            }
            else if (limit is StockPagePowerItem.Import)
            {
                return LimitSetting.LIMIT_STOCK_BASE_IMPORT;
            }
            else if (limit is StockPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_STOCK_BASE_EXPORT;
            }
            // The nine checked actions each have their own flag. Any other StockPagePowerItem
            // value is allowed without a check.
            return true;
        }
    }
}
