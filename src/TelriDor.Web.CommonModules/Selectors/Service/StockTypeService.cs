/*
 * Searches Bas_ptypestocktype by partial code or name and returns the table only when exactly one
 * row matches. It derives straight from WebService, takes its parameters as a HashObject and keeps
 * its own DbContextFactory property.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// StockTypeService 的摘要说明
    /// </summary>
    public class StockTypeService : WebService
    {
        protected IDbContextFactory DbContextFactory => IocInstance.Resolve<IDbContextFactory>("");

        [WebMethod]
        public DataTable QueryExactly(HashObject queryParams)
        {
            // A missing filter key reads as "", so both a missing and an empty filter return null.
            if (!string.IsNullOrEmpty(queryParams.GetValue<string>("filter", "")))
            {
                SqlDbParameters param = new SqlDbParameters();
                // The value is wrapped in % here and again in the SQL; "abc" becomes "%abc%", and
                // the pattern '%%abc%%' matches any text containing abc.
                param.Add("@Filter", "%" + queryParams.GetValue<string>("filter", "") + "%");
                using (var context = DbContextFactory.Create())
                {
                    var sql = @"
                       	SELECT 	id,
				                UserCode,
				                fullname
		                        FROM 	Bas_ptypestocktype
		                        WHERE 	UserCode LIKE '%'+@Filter+'%' OR fullname LIKE '%'+@Filter+'%'
		                        ORDER BY UserCode
                            ";
                    var table = context.QueryDataTable(sql, param);
                    // The search matches on both UserCode and fullname, and only a single hit is
                    // returned; several hits give null.
                    if (table.Rows.Count == 1)
                    {
                        return table;
                    }
                }
            }
            return null;
        }
    }
}
