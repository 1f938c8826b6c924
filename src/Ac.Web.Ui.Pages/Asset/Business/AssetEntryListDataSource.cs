using Ac.IBusiness.Asset.Report;
using Ac.Model.QueryParams.Asset;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    /// <summary>
    /// 资产入账单列表: the rows the entry bill list service finds for the page's query.
    /// </summary>
    [Serializable]
    public class AssetEntryListDataSource : DbPagerDataSource<AssetEntryListQueryParams>
    {
        public AssetEntryListDataSource(AssetEntryListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            return IocManager.Resolve<IAssetEntryListService>().GetList(queryParams).ToDataTable();
        }
    }
}
