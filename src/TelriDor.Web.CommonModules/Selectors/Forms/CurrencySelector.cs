/*
 * Backs a currency picker page: after the base setup, Initialize puts a currency data provider
 * built from the page parameters into Context under CurrencyList, and it sets no pager options of
 * its own.
 */
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 币种选择
    /// </summary>
    public class CurrencySelector : ParamsPagerController<CurrencySelectorPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["CurrencyList"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.CurrencySelectorDataProvider(pageParams);
        }
    }
}
