/*
 * Sets up an express-company picker page with an ExpressCmpSelectorDataProvider and a five-button
 * pager. It offers the add action only when the add permission is granted and multi-select is off,
 * and shows the header checkbox only for multi-select.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.UI;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;
namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ExpressCmpSelector : ParamsPagerController<ExpressSelectorParam>
    {
        public override void Initialize()
        {
            base.Context["PagerDataSource"] = new ExpressCmpSelectorDataProvider(base.pageParams);
            base.Context["PagerNumericButtonCount"] = 5;
            base.Context["add"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_ADD && !base.pageParams.IfMult;
            base.Context["ShowHeaderCheckBox"] = base.pageParams.IfMult;
        }
    }
}
