/*
 * Builds the data source for a paged selector. After the base pager controller initializes, the
 * context entry PagerDataSource receives a BankATypeSelectorDataProvider built from this
 * controller's page parameters.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// BankATypeSelector
    /// </summary>
    public class BankATypeSelector : ParamsPagerController<BankATypeSelecotrPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // This runs after base.Initialize, so the provider receives pageParams as they stand
            // once base setup has finished.
            this.Context["PagerDataSource"] = new BankATypeSelectorDataProvider(this.pageParams);
        }
    }
}
