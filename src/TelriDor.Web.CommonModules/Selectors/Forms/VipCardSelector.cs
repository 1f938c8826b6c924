/*
 * Sets up the paged card picker by publishing display settings to the page context and building
 * its data source from the incoming page parameters, after base initialization.
 */
using Galbenia.Web.Script;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Card picker with paging; the header checkbox appears only when multi-select is allowed.
    /// </summary>
    public class VipCardSelector : ParamsPagerController<VipCardSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            this.Context["PagerNumericButtonCount"] = 5;
            // Uses the same PagerDataSource context key as the other pager pages here, such as the
            // inventory and workshop selectors.
            this.Context["PagerDataSource"] = new VipCardSelectorDataProvider(pageParams);
        }
    }
}
