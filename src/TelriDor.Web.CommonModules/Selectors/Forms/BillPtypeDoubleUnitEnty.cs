/*
 * Prepares the page by passing its parsed parameters to BillPTypeDoubleUnitEntyDataProvider as the
 * "list" source, and copies UserCode and FullName into Context for display.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Represents entry control page for BillPtypeDoubleUnitEnty.
    /// </summary>
    public class BillPtypeDoubleUnitEnty : ParamsPagerController<BillPTypeDoubleUnitEntyPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["list"] = new BillPTypeDoubleUnitEntyDataProvider(this.pageParams);
            Context["usercode"] = pageParams.UserCode;
            Context["fullname"] = pageParams.FullName;



        }
    }
}
