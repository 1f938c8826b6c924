/*
 * Sets up the carriage unit selector page. After base setup it puts two fixed counts, the
 * LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD limit under showNew, and a data provider built from the page
 * parameters into Context.
 */
using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class CarriageUnitSelector : ParamsPagerController<CarriageUnitSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["userDeRowCount"] = 14;
            Context["showNew"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD;
            Context["CarriageUnitDataSource"] = new CarriageUnitSelectorDataProvider(pageParams);
            Context["sysCount"] = 5;
        }
    }
}
