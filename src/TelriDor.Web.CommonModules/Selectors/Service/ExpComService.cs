/*
 * Looks up express companies that are not marked deleted and whose full name, telephone or mobile
 * contains the filter text. The result is returned only when exactly one company matches. The
 * filter travels as the @filter parameter and is joined with % wildcards inside the SQL, so its
 * text is never spliced into the statement. Requests marked to skip the exact query, and empty
 * filters, return null.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class ExpComService : WebService
    {
        protected IDbContextFactory DbContextFactory
        {
            get { return FrameWorks.IocInstance.Resolve<IDbContextFactory>(); }
        }
        
        [WebMethod]
        public DataTable QueryExactly(ExpressSelectorParam queryParams)
        {
            if (queryParams.IsSkipExactQuery)
                return null;

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                using (var db = DbContextFactory.Create())
                {
                    // Each row also gets a searchserver text derived from isqueryservice. It also
                    // gets a dealrangename, built by splitting the comma-separated DealRange
                    // through dbo.f_split, mapping each code to a label and rejoining the labels
                    // with FOR XML PATH; STUFF then strips the leading comma.
                    var sql = @"select *,case isqueryservice when 0 then '不能' else '能' end as searchserver,
STUFF((SELECT ',' +( case t.A when '0' then '国内同城' when '1' then '国内异地' when '2' then '港澳台' else '国际' end  )  
FROM dbo.f_split(DealRange,',') T  FOR XML PATH('')),1,1,'') dealrangename from(
select * from Bas_ExpressCompany where deleted=0 and( FullName like '%'+@filter+'%' or Tel like '%'+@filter+'%' or Mobile like '%'+@filter+'%'))t";
                    var dt = db.QueryDataTable(sql, param, commandType: CommandType.Text);

                   var rows = db.QueryFirstOrDefault<int>(@"select count(*) from Bas_ExpressCompany where deleted=0 and(  FullName like '%'+@filter+'%' or Tel like '%'+@filter+'%' or Mobile like '%'+@filter+'%' )", param);
                    // One matching company is the exact match. A null table, no companies or
                    // several companies give null.
                    if (dt != null && dt.Rows.Count == 1)
                        return dt;
                }
            }
            return null;
        }
    }
}
