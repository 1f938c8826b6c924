/*
 * Hosts the reverse depreciation dialog. It publishes the period info and the reverse permission.
 * ReverseDepreciation calls the service with no arguments, so the service, not the page, decides
 * what is reversed. The permission here is not combined with an open-period check.
 */
using Ac.IBusiness.Asset.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    public class ReverseProvisionForDepreciation : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetAcPeriodInfo();
            Context["Limit_ReverseProvisionForDepreciation_Add"] = UserPermission.Limit_ReverseProvisionForDepreciation_Add;
        }

        [WebMethod]
        public ObjResult<bool> ReverseDepreciation()
        {
            IProvisionForDepreciationListService service = IocManager.Resolve<IProvisionForDepreciationListService>();
            return service.ReverseDepreciation();
        }
    }
}
