/*
 * Serves the asset inventory report, which lists assets in a paged grid with column totals and
 * lets the user delete assets. Initialize exposes the report permissions, a default posting range
 * from the start of the month to today and a data source with no parameters.
 * AssetInventoryListDataSource runs the IAssetInventoryListService query only once parameters with
 * a start date arrive.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using Ac.Model.Asset.Report;
using Ac.Model.Enum;
using Ac.Model.QueryParams.Asset;
using Ac.Business.Core.Extension;
using BizCore = Ac.Business.Core;
using Ac.Core;
using Ac.Model.Enum.Report;
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Web.Core;

namespace Ac.Web.Ui.Pages.Asset.Report
{
    public class AssetInventoryList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetInventoryList);
            Context["Limit_Report_AssetList_Query"] = UserPermission.Limit_Report_AssetList_Query;
            Context["Limit_Report_AssetList_Add"] = UserPermission.Limit_Report_AssetList_Add;
            Context["Limit_Report_AssetList_Update"] = UserPermission.Limit_Report_AssetList_Update;
            Context["Limit_Report_AssetList_Delete"] = UserPermission.Limit_Report_AssetList_Delete;
            Context["Limit_Report_AssetList_Print"] = UserPermission.Limit_Report_AssetList_Print;
            Context["Limit_Report_AssetList_Export"] = UserPermission.Limit_Report_AssetList_Export;
            Context["Limit_Report_AssetList_Import"] = UserPermission.Limit_Report_AssetList_Import;
            Context["PostingDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
            Context["PostingDateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");
            // Null parameters keep the first render empty.
            Context["GridDataSource"] = new AssetInventoryListDataSource(null);
        }

        //删除资产
        [WebMethod]
        public ObjResult<bool> Delete(long[] ids)
        {
            // The ids go straight to the service, and its result is returned as is.
            return IocManager.Resolve<IAssetInventoryListService>().Delete(ids);
        }
    }

    [Serializable]
    public class AssetInventoryListDataSource : DbPagerDataSource<AssetListQueryParams>
    {
        public AssetInventoryListDataSource(AssetListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Three cases count as no query and return an empty table: null parameters, a start
            // date left at DateTime.MinValue, and a missing query permission.
            if (queryParams == null || queryParams.PostingDateStart == System.DateTime.MinValue || UserPermission.Limit_Report_AssetList_Query == false)
            {
                return new DataTable();
            }

            var dt = IocManager.Resolve<IAssetInventoryListService>().GetList(queryParams).ToDataTable();
            return dt;
        }

        /// <summary>
        /// Names the numeric columns of the returned table that the grid totals, including cost,
        /// depreciation, net value, impairment and quantity.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("OriginalTotal");
            items.Add("IniDepreciationTotal");
            items.Add("OpenDepreciationTotal");
            items.Add("CountDepreciationTotal");
            items.Add("NetValue");
            items.Add("ImpairmentTotal");
            items.Add("AssetsQty");
        }
    }
}
