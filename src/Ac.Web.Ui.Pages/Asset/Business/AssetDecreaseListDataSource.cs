using Ac.IBusiness.Asset.Report;
using Ac.Model.QueryParams.Asset;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    /// <summary>
    /// 资产处置单列表: the rows the decrease bill list service finds for the page's query.
    /// </summary>
    [Serializable]
    public class AssetDecreaseListDataSource : DbPagerDataSource<AssetDecreaseListQueryParams>
    {
        public AssetDecreaseListDataSource(AssetDecreaseListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            return IocManager.Resolve<IAssetDecreaseListService>().GetList(queryParams).ToDataTable();
        }
    }
}
