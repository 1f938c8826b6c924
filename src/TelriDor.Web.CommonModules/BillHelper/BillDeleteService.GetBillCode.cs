/*
 * Finds a bill's code in two queries: Sys_billname maps the bill type to an index table, and that
 * table is then searched by type and bill number id. An empty string is returned when either query
 * finds nothing.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public partial class BillDeleteService : WebService
    {
        public string GetBillCode(long billnumberid, int billtype)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @"select IndexTable
                from Sys_billname where billtype = @BillType";

                var parameters = new SqlDbParameters();
                parameters.Add("@BillType", billtype);
                var btData = dbContext.SelectFirstRow(sql, parameters);
                if (btData != null && btData.Count > 0)
                {
                    // The same parameter set is reused, so @BillType also binds in the second
                    // query.
                    parameters.Add("@BillNumberId", billnumberid);
                    string tableName = btData.GetValue<string>("indextable");
                    // The table name comes from the first query and goes into the SQL text,
                    // because SQL parameters cannot name tables.
                    string sql2 = $"select billcode from {tableName} where billtype = @BillType and billnumberid = @BillNumberId";
                    var orderData = dbContext.SelectFirstRow(sql2, parameters);
                    if (orderData != null)
                    {
                        return orderData.GetValue<string>("billcode");
                    }
                }
                return "";
            }
        }
    }
}
