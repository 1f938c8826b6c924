/*
 * Lists limit groups whose names contain the filter text, returning each group's id under the name
 * id along with its name, ordered by ShowOrder.
 */
using System;
using Galbenia.Web.Script;
using DbParameterSet = TelriDor.DbConnection.SqlDbParameters;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class MultLimitGroupSelectorDataProvider : MemoryDataProviderBase<MultLimitGroupSelectorPageParam>
    {
        public MultLimitGroupSelectorDataProvider(MultLimitGroupSelectorPageParam queryParams) :
            base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        protected override DataTable Query()
        {
            // The filter is bound as a parameter and wrapped in % on the server, so an empty
            // filter matches every group. Characters such as % or _ typed into the filter still
            // act as LIKE patterns.
            string strSql = "SELECT G._ID AS id, G.LimitGroupName FROM Sys_LimitGroup G WHERE G.LimitGroupName LIKE '%' + @filter + '%' order by G.ShowOrder";
            var queryParas = new DbParameterSet
            {
                { "@filter", queryParams.Filter.AsEmptyIfNull() }
            };

            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable(strSql,
                                         queryParas,
                                         commandType: CommandType.Text);
            }
        }

        public override void SetQueryParams(MultLimitGroupSelectorPageParam queryParams)
        {
            // Only the filter is kept from the new argument, turned into an empty string when
            // null.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
