/*
 * Lists equipment statuses for the selector using inline SQL. The filter is matched as a substring
 * of Name. QueryExactly returns a table only for a unique match, and Query returns one page
 * ordered by showorder together with the total count.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentStatus
{
    [Serializable]
    public class EquipmentStatusSelectorDataProvider : SelectorSpDataProviderBase<EquipmentStatusSelectorParam>
    {
        public EquipmentStatusSelectorDataProvider(EquipmentStatusSelectorParam argument) : base(argument)
        {
        }

        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();
                // The filter is wrapped in % wildcards, so any % or _ inside it also acts as a
                // wildcard; an empty filter skips this lookup entirely.
                parameters.Add("@filter", ("%" + queryParams.Filter + "%"));
                var table = default(DataTable);
                using (var db = DbContextFactory.Create())
                {
                    table = db.QueryDataTable(
                                        @"select * from Bas_EquipmentStatus where Name like @filter",
                                   parameters);
                }
                if (table.Rows.Count == 1)
                    return table;
            }

            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();

            // An empty or null filter becomes %%, which matches every status whose Name is not
            // null.
            parameters.Add("@filter", "%" + queryParams.Filter + "%");
            parameters.Add("@first", first);
            parameters.Add("@count", count);
            parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output, null);

            DataTable table = null;
            using (var db = DbContextFactory.Create())
            {
                // The first statement fills the output count. The second numbers the matches by
                // showorder and keeps rows first+1 to first+count; for example, first 20 and count
                // 10 return rows 21 to 30.
                table = db.QueryDataTable(
                                        @"select @intRowCount=count(*) from  Bas_EquipmentStatus where Name like @filter;
select * from (select *,ROW_NUMBER() over(order by showorder) r from Bas_EquipmentStatus where Name like @filter)t where r between @first+1 and @first+@count;
                    ",
                                   parameters);

                SetItemCount(parameters.Get<int>("@intRowCount"));
            }

            return table;
        }
        public override void SetQueryParams(EquipmentStatusSelectorParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull(); ;
        }
    }
}
