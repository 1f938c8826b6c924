/*
 * Puts a DiyDispalyColumnSelectorDataProvider, created from the page params, into Context under
 * "DiyDisplayInfo" after base initialization.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 选择显示列
    /// </summary>
    public class DiyDispalyColumnSelector : ParamsPagerController<DiyDispalyColumnSelectorPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DiyDisplayInfo"] = new DiyDispalyColumnSelectorDataProvider(pageParams);
        }
    }

}
