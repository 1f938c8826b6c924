/*
 * Exact-match lookup for a report area selector, run as inline SQL through the DbContextFactory
 * inherited from ReportSelectorService. It returns the area's full name and id only when exactly
 * one row matches.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportAreaTypeSelector;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 报表区域
    /// </summary>
    public class ReportAreatypeService : ReportSelectorService
    {

        [Galbenia.Web.Ajax.WebMethod]
        public DataTable QueryExactly(ReportAreaTypeSelectorPageParam queryParams)
        {

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@Filter", queryParams.Filter);
                // This is plain equality on UserCode or FullName, not a LIKE search, and rows with
                // deleted other than 0 are excluded.
                string strSql = @"SELECT c.Fullname AS areafullname,arid FROM Bas_AreaType C  WHERE (C.UserCode =@Filter OR C.FullName =@Filter ) AND C.deleted = 0 ";
                DataTable dt = null;



                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    dt = dbContext.QueryDataTable(strSql, sqlParameters);
                }
                // The count is checked after the context is disposed; by then the table is already
                // filled in memory.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }
    }
}
