/*
 * Supplies expense types for a selector through stored procedures. QueryExactly first looks for a
 * single exact match on the filter. Query runs the general search and records the total row count.
 * SetQueryParams copies the bill type, filter and skip flag that both queries read, and both pass
 * the current session's EID as the operator.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class ExpensesTypeSelectorDataProvider : SelectorSpDataProviderBase<ExpensesTypeSelectorPageParams>
    {
        public ExpensesTypeSelectorDataProvider(ExpensesTypeSelectorPageParams queryParams)
            : base(queryParams)
        {
        }

        protected override DataTable QueryExactly()
        {
            // When the skip flag is set, this returns at once without touching the database.
            if (base.queryParams.IsSkipExactQuery) return null;

            if (base.queryParams.Filter.IsNotNullOrEmpty()) 
            {
                var pms = new SqlDbParameters();
                pms.Add("@BillType", base.queryParams.BillType);
                pms.Add("@OperatorId", SessionManager.EID);
                pms.Add("@Flag", 37);
                pms.Add("@filter", base.queryParams.Filter.AsEmptyIfNull());

                using (var dbContext = DbContextFactory.Create())
                {
                    DataTable dataTable = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", pms, null, null, CommandType.StoredProcedure);

                    // A table is returned only when exactly one row matches. Zero rows, or two or
                    // more (for example, a filter matching two expense types), fall through and
                    // return null.
                    if (dataTable.Rows.Count == 1)
                    {
                        return dataTable;
                    }
                }
            }

            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            
            var pms = new SqlDbParameters();
            pms.Add("@BillType", base.queryParams.BillType);
            pms.Add("@OperatorId", SessionManager.EID);
            pms.Add("@Serch", base.queryParams.Filter.AsEmptyIfNull());

            // This output parameter is filled in by Web_QueryExpensesType with the total number of
            // rows.
            pms.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var dt = dbContext.QueryDataTable("Web_QueryExpensesType", pms, null, null, CommandType.StoredProcedure);
                // The output value is read only after the procedure has run, because only then
                // does it hold the count.
                SetItemCount(pms.Get<int>("@intRowCount"));
                return dt;
            }
            
        }
     
        public override void SetQueryParams(ExpensesTypeSelectorPageParams queryParams)
        {
            // The filter is stored through AsEmptyIfNull before QueryExactly checks it and Query
            // sends it as @Serch.
            base.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            base.queryParams.BillType = queryParams.BillType;
            base.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
        } 
    }
}
