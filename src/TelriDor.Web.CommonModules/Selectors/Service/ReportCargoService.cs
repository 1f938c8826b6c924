/*
 * Exact-match lookup for a report cargo-area selector using inline SQL. It matches UserCode or
 * FullName exactly on non-deleted rows, optionally restricted to a list of stock ids. Each row
 * also carries the stock's full name through a left join, and a table is returned only when
 * exactly one row matches.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportBtypeSelector;
using TelriDor.Web.CommonModules.ReportSelectors.ReportCargoTypeSelector;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 报表货区
    /// </summary>
    public class ReportCargoService : ReportSelectorService
    {

        [Galbenia.Web.Ajax.WebMethod]
        public DataTable QueryExactly(ReportCargoTypeSelectorPageParam queryParams)
        {

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@Filter", queryParams.Filter);
                // @Kid is always added, as an empty string when KID is null, even when the SQL
                // does not reference it.
                sqlParameters.Add("@Kid", queryParams.KID.AsEmptyIfNull());
                string strSql = @"SELECT C.*,S.Fullname AS kfullname FROM Bas_CARGOTYPE C   LEFT JOIN Bas_STOCK S ON C.KID = S.KID   WHERE (C.UserCode =@Filter OR C.FullName =@Filter )   AND C.deleted = 0 ";
                // A KID that is null, empty or "0" leaves every stock allowed. Any other value,
                // such as '3,5', goes to F_SPLIT with ',' as the delimiter, and C.KID must appear
                // in that function's column A.
                if (queryParams.KID.IsNotNullOrEmpty() && queryParams.KID != "0")
                {
                    strSql += " AND  C.KID in (SELECT A FROM F_SPLIT(@KID, ','))";
                }
                DataTable dt = null;



                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    dt = dbContext.QueryDataTable(strSql, sqlParameters);
                }
                // Zero or several matching cargo rows give null.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }
    }
}
