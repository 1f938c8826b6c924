/*
 * Supplies the rows for the procedure salary edit page by running a stored procedure with the
 * filter values held in queryParams. SetQueryParams replaces those values, and Query reads them
 * each time it runs.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Web.Core;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [Serializable]
    public class BomProcedureSalaryEditDataProvider : MemoryDataProviderBase<BomProcedureSalaryEditParam>
    {
        /// <summary>
        /// Passes the session connection string and firstSkipQuery, false by default, through to
        /// the base class.
        /// </summary>
        public BomProcedureSalaryEditDataProvider(BomProcedureSalaryEditParam param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {

        }
        public override void SetQueryParams(BomProcedureSalaryEditParam argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            // Each filter property is passed unchanged as one parameter. IfAudit arrives as -1
            // unless the page sets it.
            var Parameters = new SqlDbParameters();
            Parameters.Add("@bomcode", queryParams.BomCode);
            Parameters.Add("@bomname", queryParams.BomName);
            Parameters.Add("@ProcedureIds", queryParams.ProcedureIds);
            Parameters.Add("@WorkGroupIds", queryParams.WorkGroupIds);
            Parameters.Add("@Eids", queryParams.Eids);
            Parameters.Add("@Pids", queryParams.Pids);
            Parameters.Add("@IfAudit", queryParams.IfAudit);
            Parameters.Add("@Explain", queryParams.Explain);
            Parameters.Add("@Comment", queryParams.Comment);

            System.Data.DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each query opens its own context with a 120-second command timeout; the table is
                // kept after the context is disposed.
                dt = db.QueryDataTable("Web_QueryBomProcedureSalaryEdit", Parameters, commandType: CommandType.StoredProcedure, commandTimeout: 120);
            }

            return dt;
        }
    }
}
