/*
 * Loads the BOM tree rows by calling Web_BomTreeByPid with the page's Pid and a fixed bomid of 0,
 * returning the whole result for the in-memory provider base. None of the other filters in the
 * parameters are sent.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [Serializable]
    public class IntroduceBomTreeDataSource : MemoryDataProviderBase<IntroduceBomPageParams>
    {
        public IntroduceBomTreeDataSource(IntroduceBomPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        public override void SetQueryParams(IntroduceBomPageParams argParams)
        {
            queryParams = argParams;
        }

        protected override DataTable Query()
        {
            DataTable treeTable;
            using (var context = DbContextFactory.Create())
            {
                // Unlike the list source, Pid is passed untrimmed, and the anonymous object
                // supplies the parameter names pid and bomid.
                treeTable = context.QueryDataTable("Web_BomTreeByPid", new { pid = queryParams.Pid, bomid = 0 },
                    commandType: CommandType.StoredProcedure);
            }
            return treeTable;
        }
    }
}
