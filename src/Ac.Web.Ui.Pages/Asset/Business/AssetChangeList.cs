/*
 * Serves the asset change bill list page. Initialize publishes permission flags, the current month
 * as the default date range and a paged grid source that starts with no parameters. The grid
 * queries IAssetChangeListService through AssetChangeListDataSource only once the client supplies
 * query parameters. CreateVoucher turns a single bill into a voucher.
 */
using Tallenex.Model.Asset;
namespace Ac.Web.Ui.Pages.Asset.Business
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using System;
    using Ac.Model.Enum;
    using Ac.Model.QueryParams.Asset;
    using Ac.Core;
    using System.Data;
    using Ac.Business.Core.Extension;
    using Ac.Model.Asset.Report;
    using Ac.IBusiness.Asset.Report;
    using Ac.IBusiness.Asset.Business;
    using Ac.Model.Asset;
    using Ac.Model.Enum.Report;
    using Ac.Web.Core;

    /// <summary>
    /// 资产卡片变动单列表
    /// </summary>
    public class AssetChangeList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetChangeList);
            Context["Limit_AssetChange_Query"] = UserPermission.Limit_AssetChange_Query;
            Context["Limit_AssetChange_Add"] = UserPermission.Limit_AssetChange_Add;
            Context["Limit_AssetChange_Print"] = UserPermission.Limit_AssetChange_Print;
            Context["Limit_AssetChange_Export"] = UserPermission.Limit_AssetChange_Export;
            Context["ChangeDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
            Context["ChangeDateEnd"] = DateExtension.EndMonth.Format("yyyy-MM-dd");
            // The source is built with null parameters, so the first render shows an empty grid
            // until the client posts a query.
            Context["GridDataSource"] = new AssetChangeListDataSource(null);
        }

       [WebMethod]
        public ObjResult<bool> CreateVoucher(long id)
        {
            // Only the bill Id and CreateVoucherType 2 are passed, and the service's result is
            // returned unchanged.
            return IocManager.Resolve<IAssetChangeEditService>().VoucherCreate(new Ac_Bill_Asset_Change_Dto { Id = id, CreateVoucherType = 2 });
        }
    }

    [Serializable]
    public class AssetChangeListDataSource : DbPagerDataSource<AssetChangeListQueryParams>
    {
        public AssetChangeListDataSource(AssetChangeListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Missing parameters or a missing query permission yield an empty table rather than an
            // error, so the page still renders.
            if (queryParams == null ||  UserPermission.Limit_AssetChange_Query == false)
            {
                return new DataTable();
            }

            var dt = IocManager.Resolve<IAssetChangeListService>().GetList(queryParams).ToDataTable();

            return dt;
        }
    }
}
