/*
 * Returns expense-type rows from the Web_QueryExpensesType stored procedure for a bill type and
 * search text, along with the total row count from its output parameter. The operator id always
 * comes from the session, and the DropDownInfoQuery flag is passed through to the procedure.
 */
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Data;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using System;
using System.Data.Common;
using static System.Net.Mime.MediaTypeNames;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class ExpenseDropDownService : DropDownService
    {
        [WebMethod(Filter = "")]
        public ReturnObj QueryData(ExpensesTypeSelectorPageParams queryParams, int first, int count)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@BillType", queryParams.BillType);
            // @OperatorId takes the session EID, not any value from queryParams.
            sqlParameters.Add("@OperatorId", SessionManager.EID);
            sqlParameters.Add("@Serch", queryParams.Filter.AsEmptyIfNull());
            sqlParameters.Add("@DropDownInfoQuery", queryParams.DropDownInfoQuery);
            sqlParameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            // This resolves the factory directly, which gives the same instance source as the
            // inherited DbContextFactory property.
            using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = sqlDb.QueryDataTable("Web_QueryExpensesType", sqlParameters, null, null, System.Data.CommandType.StoredProcedure, true);
                // The row count can be read only after the procedure has executed, which is why it
                // is taken inside the using block after the query.
                return new ReturnObj() { dt = dt, RowCount = sqlParameters.Get<int>("@intRowCount") };
            }
        }
    }
}
