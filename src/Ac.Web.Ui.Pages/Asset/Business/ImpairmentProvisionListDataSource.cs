/*
 * Paged data source for the asset impairment provision list; it hands the page's query parameters
 * to IImpairmentProvisionListService and returns the rows as a DataTable.
 */
using Ac.IBusiness.Asset.Report;
using Ac.Model.QueryParams.Asset;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    /// <summary>
    /// 资产减值准备列表: the rows the impairment provision list service finds for the page's query.
    /// </summary>
    [Serializable]
    public class ImpairmentProvisionListDataSource : DbPagerDataSource<ImpairmentProvisionListQueryParams>
    {
        public ImpairmentProvisionListDataSource(ImpairmentProvisionListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Without parameters or the impairment query permission, the grid gets an empty table
            // instead of an error.
            if (queryParams == null || UserPermission.Limit_AssetImpairmentProvision_Query == false)
            {
                return new DataTable();
            }

            return IocManager.Resolve<IImpairmentProvisionListService>().GetList(queryParams).ToDataTable();
        }
    }
}
