/*
 * Paged data source for the depreciation provision list that returns
 * IProvisionForDepreciationListService rows as a DataTable.
 */
using Ac.IBusiness.Asset.Report;
using Models;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    /// <summary>
    /// 资产折旧计提列表: the assets the depreciation list service lists for the current period.
    /// </summary>
    [Serializable]
    public class ProvisionForDepreciationListDataSource : DbPagerDataSource<EditParams>
    {
        public ProvisionForDepreciationListDataSource(EditParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Missing parameters or a missing query permission yield an empty table.
            if (queryParams == null || UserPermission.Limit_ProvisionForDepreciation_Query == false)
            {
                return new DataTable();
            }

            // The service call takes no arguments, so the EditParams contents never filter the
            // result; they only need to be non-null.
            return IocManager.Resolve<IProvisionForDepreciationListService>().GetList().ToDataTable();
        }
    }
}
