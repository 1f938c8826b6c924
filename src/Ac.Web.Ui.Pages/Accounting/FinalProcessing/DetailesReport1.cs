/*
 * Registers twelve named grid data sources in the page Context, one for each pairing of
 * reconciliation type and row number. Initialize hands pageParams only to the grid whose type and
 * row match, and hands null to all the others. Each DetailesReport1MemoryDataSource keeps its
 * parameters. When its DoQuery runs, a null parameter set yields an empty table, so at most one
 * grid loads real data for a given set of page parameters. A non-null set dispatches on
 * ReconciliationType and RowNo to one numbered query method of the reconciliation details service.
 */
using Ac.Model.QueryParams.Accounting;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Accounting.FinalProcessing;
using System;
using System.Data;
using System.Web;
using Galbenia;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Accounting.FinalProcessing
{
	public class DetailesReport1 : Page<FinancialBusinessReconciliationDetailsQueryParams>
	{
		public override void Initialize()
		{
            base.Initialize();

            // Example: ReconciliationType 2 with RowNo 7 makes gridDeal7 the only source holding
            // pageParams, and the other eleven get null.
            Context["gridStock5"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 1 && pageParams.RowNo == 5 ? pageParams : null);
			Context["gridStock6"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 1 && pageParams.RowNo == 6 ? pageParams : null);
			Context["gridStock7"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 1 && pageParams.RowNo == 7 ? pageParams : null);
			Context["gridStock8"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 1 && pageParams.RowNo == 8 ? pageParams : null);

			Context["gridDeal5"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 2 && pageParams.RowNo == 5 ? pageParams : null);
			Context["gridDeal6"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 2 && pageParams.RowNo == 6 ? pageParams : null);
			Context["gridDeal7"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 2 && pageParams.RowNo == 7 ? pageParams : null);
			Context["gridDeal8"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 2 && pageParams.RowNo == 8 ? pageParams : null);
			Context["gridDeal9"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 2 && pageParams.RowNo == 9 ? pageParams : null);

			// Account grids stop at row 7 and deal grids reach row 9. This matches the RowNo
			// branches that DoQuery accepts for each type.
			Context["gridAccount5"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 3 && pageParams.RowNo == 5 ? pageParams : null);
			Context["gridAccount6"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 3 && pageParams.RowNo == 6 ? pageParams : null);
			Context["gridAccount7"] = new DetailesReport1MemoryDataSource(pageParams.ReconciliationType == 3 && pageParams.RowNo == 7 ? pageParams : null);

        }
    }

    /// <summary>
    /// Paged data source whose query uses queryParams.ReconciliationType and RowNo to pick one
    /// numbered method of the Stock, Deal or Account family.
    /// </summary>
    [Serializable]
    public class DetailesReport1MemoryDataSource : DbPagerDataSource<FinancialBusinessReconciliationDetailsQueryParams>
    {
        /// <summary>
        /// Stores the parameters, possibly null, in the inherited queryParams field that DoQuery
        /// reads.
        /// </summary>
        public DetailesReport1MemoryDataSource(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            // A null parameter set marks a grid that Initialize did not choose, so no service call
            // is made.
            if (null == queryParams)
            {
                return new DataTable();
            }

            // The service is resolved on every query. Types 1, 2 and 3 map to the Stock, Deal and
            // Account method families.
            var _data = IocManager.Resolve<IFinancialBusinessReconciliationDetailsService>();
            if (queryParams.ReconciliationType == 1)
            {
                if (queryParams.RowNo == 5)
                {
                    return _data.QueryStockDetail5(queryParams);
                }
                else if (queryParams.RowNo == 6)
                {
                    return _data.QueryStockDetail6(queryParams);
                }
                else if (queryParams.RowNo == 7)
                {
                    return _data.QueryStockDetail7(queryParams);
                }
                else if (queryParams.RowNo == 8)
                {
                    return _data.QueryStockDetail8(queryParams);
                }
                else
                {
                    // A RowNo outside 5 to 8 for type 1 throws, unlike an unknown type, which gets
                    // an empty table.
                    throw new Exception("未匹配数据源");
                }
            }
            else if (queryParams.ReconciliationType == 2)
            {
                if (queryParams.RowNo == 5)
                {
                    return _data.QueryDealDetail5(queryParams);
                }
                else if (queryParams.RowNo == 6)
                {
                    return _data.QueryDealDetail6(queryParams);
                }
                else if (queryParams.RowNo == 7)
                {
                    return _data.QueryDealDetail7(queryParams);
                }
                else if (queryParams.RowNo == 8)
                {
                    return _data.QueryDealDetail8(queryParams);
                }
                else if (queryParams.RowNo == 9)
                {
                    return _data.QueryDealDetail9(queryParams);
                }
                else
                {
                    // For type 2, only RowNo 5 to 9 are accepted; any other value throws.
                    throw new Exception("未匹配数据源");
                }
            }
            else if (queryParams.ReconciliationType == 3)
            {
                if (queryParams.RowNo == 5)
                {
                    return _data.QueryAccountDetail5(queryParams);
                }
                else if (queryParams.RowNo == 6)
                {
                    return _data.QueryAccountDetail6(queryParams);
                }
                else if (queryParams.RowNo == 7)
                {
                    return _data.QueryAccountDetail7(queryParams);
                }
                else
                {
                    // For type 3, only RowNo 5 to 7 are accepted; any other value throws.
                    throw new Exception("未匹配数据源");
                }
            }

            // A ReconciliationType other than 1, 2 or 3 falls through to an empty table.
            return new DataTable();
        }
    }
}
