/*
 * Sets up the paged currency selector page: after base initialization it places the data provider
 * under CurrencyList in Context, shows the header check box only when IfMult is set, and sets five
 * numeric pager buttons.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportCurrencySelector
{
    public class ReportCurrencySelector : ParamsPagerController<ReportCurrencySelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["CurrencyList"] = new ReportCurrencySelectorDataProvider(pageParams);
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerNumericButtonCount"] = 5;
        }
    }
}
