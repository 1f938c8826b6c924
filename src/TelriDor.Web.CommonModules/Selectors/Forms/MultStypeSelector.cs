/*
 * Sets up a multi-select selector page. It builds the data provider from the page parameters,
 * shows the add entry only with the add permission, and passes the operator's PublicManSty value
 * to the client.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class MultStypeSelector : ParamsPagerController<MultStypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["BillStypeDataSource"] = new MultStypeSelectorDataProvider(pageParams);
            Context["AddStypeVisible"] = LimitSetting.LIMIT_STYPE_BASE_ADD;
            Context["mSty"] = UserInfoSetting.PublicManSty;
        }
    }
}
