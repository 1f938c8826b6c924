/*
 * Opens the stock-type selector page. Initialize builds a ReportPtypeStockDataProvider from the
 * page parameters and hands it to the page under "data", so the grid's rows come from that
 * provider's code-or-name search over stock types.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using Newtonsoft.Json.Linq;
using TelriDor;
using Galbenia.Web.Ajax;
using Newtonsoft.Json;
using JalviTec.ORM;
using Galbenia;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeStockSelector
{
    /// <summary>
    /// Stock-type selector page; ifmult tells the page whether several types may be picked.
    /// </summary>
    public class ReportPtypeStockSelector : ParamsPagerController<ReportPtypeStockSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["data"] = new ReportPtypeStockDataProvider(pageParams);
            Context["ifmult"] = pageParams.IfMult;
        }
    }
}
