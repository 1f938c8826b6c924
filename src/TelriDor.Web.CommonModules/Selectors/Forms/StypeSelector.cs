/*
 * Sets up a paged picker for shop or branch types. After the base pager controller initializes, it
 * writes the page-button count and the data source into the shared Context.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using JalviTec.ORM;
using Galbenia.Language;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Paged picker for shop or branch types, showing ten page buttons, with data from
    /// STypeSelectorDataProvider.
    /// </summary>
    public class StypeSelector : ParamsPagerController<STypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["PagerNumericButtonCount"] = 10;
            // The provider is created with the same page parameters the controller holds. Both
            // keys are set after base.Initialize, so they replace any values the base placed under
            // them.
            base.Context["PagerDataSource"] = new STypeSelectorDataProvider(base.pageParams);
        }

    }
}
