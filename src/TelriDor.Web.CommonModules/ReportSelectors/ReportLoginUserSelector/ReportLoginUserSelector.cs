/*
 * Login-required pager page that calls base initialization first, then gives the view a header
 * check box tied to IfMult, a login-user data provider built on the page params, and five numeric
 * pager buttons.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportLoginUserSelector
{
    [Galbenia.Web.Script.NeedLoginAttribute]
    public class ReportLoginUserSelector : Core.Pages.ParamsPagerController<ReportLoginUserSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ReportLoginUserSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
        }
    }
}
