/*
 * Serves the asset depreciation schedule report. Initialize registers the query scheme and
 * condition sources, the print and export permissions, a default posting range and a grid source
 * with no parameters. DepreciationScheduleListDataSource fetches rows from
 * IDepreciationScheduleListService once query parameters are supplied, and the grid totals the
 * listed columns.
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
    public class DepreciationScheduleList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetDepreciationScheduleList);
            // Registers the query condition source for SourceType.ZCZJD alongside the saved query
            // schemes.
            Context.SetQueryConditionDataSource(SourceType.ZCZJD);

            Context["Limit_Report_AssetDepreciation_Print"] = UserPermission.Limit_Report_AssetDepreciation_Print;
            Context["Limit_Report_AssetDepreciation_Export"] = UserPermission.Limit_Report_AssetDepreciation_Export;
            Context["PostingDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
            Context["PostingDateEnd"] = DateExtension.CurrentDate.Format("yyyy-MM-dd");
            // Null parameters keep the grid empty on first load.
            Context["GridDataSource"] = new DepreciationScheduleListDataSource(null);
        }
    }

    [Serializable]
    public class DepreciationScheduleListDataSource : DbPagerDataSource<DepreciationScheduleListQueryParams>
    {
        public DepreciationScheduleListDataSource(DepreciationScheduleListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // The query permission is checked only here and is not put in the page context.
            // Without it the report is always an empty table.
            if (queryParams == null || UserPermission.Limit_Report_AssetDepreciation_Query == false)
            {
                return new DataTable();
            }
            var dt = IocManager.Resolve<IDepreciationScheduleListService>().GetList(queryParams).ToDataTable();
            return dt;
        }

        /// <summary>
        /// Totals the workload and depreciation columns for the current period and year, plus cost,
        /// initial depreciation, residual value and accumulated depreciation.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("OriginalTotal");
            items.Add("IniDepreciationTotal");
            items.Add("ResidualsRateValue");
            items.Add("CurrentWorkload");
            items.Add("CurrentYearWorkload");
            items.Add("CurrentDepreciationTotal");
            items.Add("CurrentYearDepreciationTotal");
            items.Add("CountDepreciationTotal");
        }
    }
}
