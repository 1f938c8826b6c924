using Ac.IBusiness.Asset.Basic;
using Ac.Model.QueryParams.Asset;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产原始录入列表: the assets the initial data list service finds for the page's query.
    /// </summary>
    [Serializable]
    public class AssetInitiDataListDataSource : DbPagerDataSource<AssetListQueryParams>
    {
        public AssetInitiDataListDataSource(AssetListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            return IocManager.Resolve<IAssetInitListService>().GetList(queryParams).ToDataTable();
        }
    }
}
