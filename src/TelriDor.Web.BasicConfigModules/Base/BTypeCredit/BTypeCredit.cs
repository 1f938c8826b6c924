/*
 * Sets up the credit page after base initialization by putting three things into Context: a pager
 * data source built from the page parameters, the level list from BTypeCreditHelper, and the
 * parameters themselves.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.PageActions;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    [NeedLogin]
    public class BTypeCredit : ParamsPagerController<BTypeCreditPageParamsDto>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["CreditDataSource"] = new BTypeCreditPagerDataSource(pageParams);
            Context["levelDataSource"] = BTypeCreditHelper.GetLevel();
            Context["data"] = pageParams;
        }
    }
}
