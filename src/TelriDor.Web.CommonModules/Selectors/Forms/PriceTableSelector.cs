/*
 * Backs a price table picker page: after the base setup, Initialize only puts a paged data
 * provider built from the page parameters into Context and sets no pager options of its own.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 价格表选择
    /// </summary>
    public class PriceTableSelector : ParamsPagerController<PriceTableSelectorPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.PriceTableSelectorDataProvider(pageParams);
        }
    }
}
