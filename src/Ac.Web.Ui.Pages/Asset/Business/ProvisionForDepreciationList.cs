/*
 * Sets up the depreciation provision list and runs depreciation for selected rows. isOpen is true
 * when an accounting period is cached for the session. It gates both add permissions, so
 * depreciating and reversing are offered only while a period is open, and it is also published for
 * the client. Depreciation passes the chosen rows straight to the service.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset.Report;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using Models;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    public class ProvisionForDepreciationList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetAcPeriodInfo();
            Context.SetQuerySchemeDataSource(QuerySchemeType.ProvisionForDepreciationList);

            // Query, print and export stay available with no period; only the two add actions
            // depend on this flag.
            bool isOpen = (CachePeriod.GetData(LoginUserInfo.Sid) != null);
            Context["Limit_Report_AssetList_Query"] = UserPermission.Limit_Report_AssetList_Query;
            Context["Limit_ProvisionForDepreciation_Query"] = UserPermission.Limit_ProvisionForDepreciation_Query;
            Context["Limit_ProvisionForDepreciation_Add"] = UserPermission.Limit_ProvisionForDepreciation_Add && isOpen;
            Context["Limit_ReverseProvisionForDepreciation_Add"] = UserPermission.Limit_ReverseProvisionForDepreciation_Add && isOpen;
            Context["Limit_ProvisionForDepreciation_Print"] = UserPermission.Limit_ProvisionForDepreciation_Print;
            Context["Limit_ProvisionForDepreciation_Export"] = UserPermission.Limit_ProvisionForDepreciation_Export;

            Context["IsOpen"] = isOpen;
            Context["GridDataSource"] = new ProvisionForDepreciationListDataSource(new EditParams() { Id = 1 });
        }

        [WebMethod]
        public ObjResult<bool> Depreciation(List<ProvisionForDepreciationListDto> par)
        {
            IProvisionForDepreciationListService service = IocManager.Resolve<IProvisionForDepreciationListService>();
            // The service does the work and its result is returned as is; the page does not check
            // the list, even for null or empty.
            return service.Depreciation(par);
        }
    }
}
