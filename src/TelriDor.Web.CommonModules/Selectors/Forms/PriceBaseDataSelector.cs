/*
 * Builds a price record data provider from the session connection string and the page parameters,
 * and puts it in the page context under "griddata" after the base initialization has run.
 */
using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Price record selector that queries through the current session's connection string.
    /// </summary>
    public class PriceBaseDataSelector : ParamsPagerController<PriceBaseDataSelectorPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            Context["griddata"] = new PriceBaseDataSelectorDataProvider(ConnectionUtils.GetSessionConnectionString,this.pageParams);
        }
    }
}
