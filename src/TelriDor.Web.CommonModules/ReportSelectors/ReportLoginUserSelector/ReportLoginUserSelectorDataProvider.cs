/*
 * Supplies login-user rows to the selector pager in two ways. QueryExactly runs inline SQL that
 * joins login users to their employee records, and returns a table only when exactly one row
 * matches the filter. Query pages through the Web_SearchLoginUser stored procedure and records the
 * total row count it reports. Both methods read Filter and AuditExclude from the shared
 * queryParams, and SetQueryParams refreshes only Filter there.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using JalviTec.ORM;
using Galbenia;
using System.Data.SqlClient;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportLoginUserSelector
{
    [Serializable]
    public class ReportLoginUserSelectorDataProvider : Core.DataProviderQuery.SelectorSpDataProviderBase<ReportLoginUserSelectorPageParam>
    {
        public ReportLoginUserSelectorDataProvider(ReportLoginUserSelectorPageParam queryParams)
            : base(queryParams)
        {

        }
        /// <summary>
        /// Matches Filter as a substring of FullName, UserCode or PyCode. An empty Filter skips the
        /// database and returns null.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                p.Add("@auditexclude", queryParams.AuditExclude.AsEmptyIfNull());
                DataTable result = null;
                using (var db = base.DbContextFactory.Create())
                {
                    string sql = @"SELECT	
				ee.EID,
				ee.typeId,
				ee.Parid,
				ee.FullName,
				ee.Name,
				ee.UserCode,
				ee.deleted,
				ee.PyCode,
				ee.SID				
	FROM Sys_Loginuser A 
	INNER JOIN Bas_Employee EE ON A.EID=EE.EID
	WHERE (ee.FullName  like '%'+@filter+'%' OR ee.UserCode  like '%'+@filter+'%' OR ee.PyCode like '%'+@filter+'%')";
                    // The exclusion clause is added only for a non-empty AuditExclude, and the
                    // comma-separated IDs are split on the server.
                    if (!string.IsNullOrEmpty(this.queryParams.AuditExclude))
                    {
                        sql += " AND ee.EID NOT IN (SELECT a FROM dbo.f_split(@auditexclude, ','))";
                    }
                    result = db.QueryDataTable(sql, p,
                       null, null, CommandType.Text);
                }
                // No match, or more than one, falls through to null, so only a single hit is
                // returned.
                if (result.Rows.Count == 1)
                {
                    return result;
                }
            }
            return null;

        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intPageSize", count);
            // Turns the zero-based offset of the first row into a one-based page number. For
            // example, first = 20 and count = 10 give ceiling(21 / 10) = 3.
            parameters.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@ifaudit", queryParams.IfAudit);
            parameters.Add("@auditexclude", queryParams.AuditExclude.AsEmptyIfNull());
            parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
            DataTable results = null;
            using (var db = DbContextFactory.Create())
            {
                results = db.QueryDataTable("Web_SearchLoginUser", parameters, null, null, CommandType.StoredProcedure);
                // The output value is read inside the same using block, after the procedure has
                // run, and becomes the pager's total item count.
                SetItemCount(parameters.Get<int>("@intRowCount"));
            }
            return results;
        }
        /// <summary>
        /// Copies only Filter, with null turned to empty. IfAudit and AuditExclude keep their
        /// current values.
        /// </summary>
        public override void SetQueryParams(ReportLoginUserSelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
