/*
 * Initializes the list page with the value of ApplicationUtil.GetCruDate as both the default start
 * date and end date. It also binds a PTypeListDataProvider over the page parameters as
 * PTypeListDataSource.
 */
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApPTypeList
{
    public class PTypeList : ParamsPagerController<PTypeListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = ApplicationUtil.GetCruDate();
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["PTypeListDataSource"] = new PTypeListDataProvider(pageParams);
        }
    }
}
