/*
 * Follows the same pattern for banks. After base initialization, a BankSelectorDataProvider built
 * from the page parameters is stored in the context under PagerDataSource.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// BankSelector
    /// </summary>
    public class BankSelector : ParamsPagerController<BankSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The key string must match exactly. Any context lookup under PagerDataSource finds
            // nothing if it differs.
            this.Context["PagerDataSource"] = new BankSelectorDataProvider(this.pageParams);
        }
    }
}
