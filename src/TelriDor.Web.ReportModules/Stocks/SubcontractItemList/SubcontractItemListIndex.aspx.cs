/*
 * Builds the subcontract-item stock report page, which is available only after login (NeedLogin).
 * Initialize puts the user's configuration flags, the export and print permissions, and a data
 * provider built from the page parameters into the shared Context. The constructor resolves the
 * public service first because it uses that service to load the visible grid columns.
 */
namespace TelriDor.Web.ReportModules.Stocks.SubcontractItemList
{
    using Galbenia.Web.Script;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;

    [NeedLogin]
    public class SubcontractItemList : ReportBaseController<SubcontractItemListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["isfreeitem"] = UserConfigSetting.IsFreeItem;
            base.Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            base.Context["DataSource"] = new SubcontractItemListDataProvider(base.pageParams);
            base.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTITEMDETAIL_EXPORT;
            base.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTITEMDETAIL_PRINT;
            base.Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public IPublicAppService PublicAppService { get; }

        public SubcontractItemList()
        {
            this.PublicAppService = base.Resolve<IPublicAppService>();
            // Visible columns are looked up under the "stockStatus" report key for the current
            // session EID, and are assigned once per controller instance.
            base.DtColumns = this.PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTITEMDETAIL_SEARCH",
                PageTitle = "委外物料库存自由项明细表"
            };
        }
    }
}
