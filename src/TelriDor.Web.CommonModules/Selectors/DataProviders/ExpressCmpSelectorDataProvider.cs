/*
 * Serves the express-company selector from Bas_ExpressCompany with inline SQL. It matches the
 * filter text anywhere in FullName, Tel or Mobile among rows whose deleted flag is 0. QueryExactly
 * runs the match without paging and keeps the result only when exactly one company matches. Query
 * returns one ROW_NUMBER page ordered by id and records the total match count. Both queries add a
 * search-service label column and a joined DealRange label column, and share the filter kept in
 * queryParams.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 快递公司选择器 - 数据请求器
    /// </summary>
    [Serializable]
    public class ExpressCmpSelectorDataProvider : SelectorSpDataProviderBase<ExpressSelectorParam>
    {
        public ExpressCmpSelectorDataProvider(ExpressSelectorParam argument) : base(argument) { }

        protected override DataTable QueryExactly()
        {
            if (queryParams.IsSkipExactQuery) { return null; }

            // With an empty filter no exact lookup is tried, which avoids the pattern '%%'
            // matching every company.
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                //精确查询
                var queryExactDbParams = new SqlDbParameters();
                queryExactDbParams.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());


                using (var connection = this.DbContextFactory.Create())
                {

                    // isqueryservice 0 gets one label and any other value the other. DealRange is
                    // split on commas by dbo.f_split, and each code '0', '1' or '2' maps to its
                    // own label, with anything else mapping to a fourth. The labels are joined
                    // with leading commas that STUFF trims at position 1, so '0,2' yields two
                    // labels separated by one comma.
                    var dt = connection.QueryDataTable(@"select *,case isqueryservice when 0 then '不能' else '能' end as searchserver,
STUFF((SELECT ',' +( case t.A when '0' then '国内同城' when '1' then '国内异地' when '2' then '港澳台' else '国际' end  )  
FROM dbo.f_split(DealRange,',') T  FOR XML PATH('')),1,1,'') dealrangename from(
select * from Bas_ExpressCompany where deleted=0 and( FullName like '%'+@filter+'%' or Tel like '%'+@filter+'%' or Mobile like '%'+@filter+'%'))t", queryExactDbParams, commandType: CommandType.Text);

                    var count = connection.QueryFirstOrDefault<int>(@"select count(*) from Bas_ExpressCompany where deleted=0 and(  FullName like '%'+@filter+'%' or Tel like '%'+@filter+'%' or Mobile like '%'+@filter+'%' )", queryExactDbParams);

                    // Several matches or none fall through to null, leaving the choice to the
                    // paged list.
                    if (dt != null && dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }

            return null;
           
        }
        protected override DataTable Query(int first, int count)
        {
            var queryparams = new SqlDbParameters();
            // An empty filter makes every LIKE pattern '%%', so every non-deleted company is
            // listed.
            queryparams.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());
            queryparams.Add("@min",first + 1);
            // ROW_NUMBER starts at 1, first is zero-based and the upper bound is exclusive, so
            // first=0, count=20 returns rows 1 to 20 and first=20 returns rows 21 to 40.
            queryparams.Add("@max", first + count + 1);
            using (var connection = this.DbContextFactory.Create())
            {
                var dt = connection.QueryDataTable(@"select *,case isqueryservice when 0 then '不能' else '能' end as searchserver,
STUFF((SELECT ',' +( case t.A when '0' then '国内同城' when '1' then '国内异地' when '2' then '港澳台' else '国际' end  )  
FROM dbo.f_split(DealRange,',') T  FOR XML PATH('')),1,1,'') dealrangename from(
select *, ROW_NUMBER() over(order by id) r from Bas_ExpressCompany where deleted=0 and( FullName like '%'+@filter+'%' or Tel like '%'+@filter+'%' or Mobile like '%'+@filter+'%'))t
 where t.r >= @min and t.r < @max", queryparams, commandType: CommandType.Text);
                // The count uses the same filter but no row range, so the item count is the total
                // number of matches, not the size of the page.
                var totalItemCount = connection.QueryFirstOrDefault<int>(@"select count(*) from Bas_ExpressCompany where deleted=0 and(  FullName like '%'+@filter+'%' or Tel like '%'+@filter+'%' or Mobile like '%'+@filter+'%' )"
                    , queryparams);

                this.SetItemCount(totalItemCount);
                return dt;
            
            }
        }

        /// <summary>
        /// Copies only Filter into the existing parameter object, so IsSkipExactQuery and any other
        /// fields keep their earlier values.
        /// </summary>
        public override void SetQueryParams(ExpressSelectorParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
