/*
 * Exact-match lookup for a report selector through GP_ExactMatchInfoQuery. BTypeLx picks the flag
 * value, and IsOutsourcing is passed through. A table is returned only when exactly one row
 * matches.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportBtypeSelector;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class ReportBtypeService : ReportSelectorService 
    {
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable QueryExactly(ReportBtypeSelectorPageParam queryParams)
        {

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                // The flag defaults to 2. BTypeLx "1" gives 21, "2" gives 22, and any other value,
                // null included, keeps 2.
                int intFlag = 2;
                if (queryParams.BTypeLx == "1")
                {
                    intFlag = 21;
                }
                else if (queryParams.BTypeLx == "2")
                {
                    intFlag = 22;
                }
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@Flag", intFlag);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@IsOutsourcing", queryParams.IsOutsourcing);
                DataTable dbBtype = null;
                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    // The two optional arguments before the command type are passed positionally
                    // as null.
                    dbBtype = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", parameters, null, null, CommandType.StoredProcedure);
                }
                // The check runs outside the using block, on the already-filled table; anything
                // other than one row returns null.
                if (dbBtype.Rows.Count == 1)
                {
                    return dbBtype;

                }
            }
            return null;
        }
    }
}
