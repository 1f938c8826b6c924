/*
 * Pages through equipment for the selector by calling stored procedures. SetQueryParams copies the
 * parent id, the trimmed filter and the stop flag. QueryExactly tries to find a single exact match
 * for the filter. Query fetches one page and records the total row count.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentSelector
{
    [Serializable]
    public class EquipmentSelectorDataProvider : SelectorSpDataProviderBase<EquipmentSelectorPageParam>
    {
        public EquipmentSelectorDataProvider(EquipmentSelectorPageParam param) : base(param)
        {
        }

        /// <summary>
        /// Returns the table only when the procedure finds exactly one row; an empty filter or any
        /// other row count gives null.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();

                parameters.Add("@Flag", 41);
                parameters.Add("@filter", queryParams.Filter.Trim().AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                using (var db = DbContextFactory.Create())
                {
                    var table = db.QueryDataTable("GP_ExactMatchInfoQuery", parameters, null, null, CommandType.StoredProcedure);

                    if (table.Rows.Count == 1)
                        return table;
                }
            }

            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            using (var db = DbContextFactory.Create())
            {
                var parameters = new SqlDbParameters();

                parameters.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
                parameters.Add("@flag", 2);
                parameters.Add("@iniids", "");
                // Trim runs before AsEmptyIfNull, so Filter must already be non-null, as
                // SetQueryParams makes it.
                parameters.Add("@Filter", queryParams.Filter.Trim().AsEmptyIfNull());
                // Converts the row offset to a 1-based page number. For example, first 0 and count
                // 10 give page 1, while first 20 and count 10 give the ceiling of 2.1, which is
                // page 3. A count of 0 throws DivideByZeroException.
                parameters.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));
                parameters.Add("@intPageSize", count);
                parameters.Add("@IsStop", queryParams.IfStop);
                parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output, null);

                var result = db.QueryDataTable("Web_SearchWork", parameters, null, null, CommandType.StoredProcedure);
                SetItemCount(parameters.Get<int>("@intRowCount"));

                return result;
            }
        }
        public override void SetQueryParams(EquipmentSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull().Trim();
            this.queryParams.IfStop = queryParams.IfStop;
        }
    }
}
