/*
 * Initialises a selector page controller by running the base setup first, then storing under the
 * PagerDataSource context key a KTypeSelectorDataProvider built from pageParams.
 */
using System.Web;
using TelriDor.Web;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Selectors.Columns
{
    /// <summary>
    /// K格种类选择器(行业字段)
    /// </summary>
    public class KTypeColumnSelector : ParamsPagerController<KTypeSelecotrPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["PagerDataSource"] = new KTypeSelectorDataProvider(pageParams);
        }        
    }
}
